/*
 * Builds an HTTP request description from a URL and hands it to the response object that performs
 * the transfer. Create splits the URL into a path, a Host header value and an IP endpoint,
 * resolving the host through DNS unless it already looks like a dotted IPv4 address. Callers then
 * set properties and optionally a byte range, and GetResponse copies all of them into a
 * BratatraRequestHeader that the new BratatraWebResponse is built from. Referer, UserAgent and the
 * range are kept as complete header lines ending in CRLF.
 */
using DownloadService;
using DownloadService.Bratatra;
using DownloadService.Bratatra.WebDownload;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace DownloadService.WebDownload
{
    public class BratatraWebRequest
    {
        TcpClient client;

        /// <summary>
        /// The constructor does not apply this value, so a request has no User-Agent line until a
        /// caller assigns UserAgent.
        /// </summary>
        public static string DefaultUserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/30.0.1599.101 Safari/537.36";

        public bool IsHeaders { get; set; }

        public string PathAndQuery { get; set; }
        public string Host { get; set; }
        internal IPEndPoint _EndPoint { get; set; }

        public string Accept { get; set; }
        public bool IsAutomaticallyjump { get; set; }
        public string Connection { get; set; }
        public string Method { get; set; }
        public string ContentType { get; set; }
        public WebHeaderCollection Headers { get; set; }
        public string Referer
        {
            get { return this._Referer; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this._Referer = null;
                    return;
                }
                // The stored value is the whole header line, "Referer: " then the value and CRLF,
                // so the getter never returns what was set. Null or empty clears the header.
                this._Referer = string.Concat("Referer: ", value, "\r\n");
            }
        }
        public string UserAgent
        {
            get { return this._UserAgent; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this._UserAgent = null;
                    return;
                }
                this._UserAgent = string.Concat("User-Agent: ", value, "\r\n");
            }
        }
        public int ReadWriteTimeout { get; set; }

        string _Referer;
        string _UserAgent;
        string _Range;

        internal BratatraWebRequest()
        {
            client = new TcpClient();

            IsHeaders = true;

            Headers = new WebHeaderCollection();

            Method = "GET";
            Accept = "*/*";
        }

        /// <summary>
        /// Replaces any earlier range. AddRange(100, 199) stores "Range:bytes=100-199\r\n", while
        /// AddRange(500, 0) or AddRange(5, 5) leaves the end open as "Range:bytes=500-\r\n" because
        /// x must exceed i.
        /// </summary>
        public void AddRange(long i, long x)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("Range:");
            builder.Append("bytes=");
            builder.Append(i);
            builder.Append("-");
            if (x > i)
            {
                builder.Append(x);
            }
            builder.Append("\r\n");

            this._Range = builder.ToString();
        }

        static public BratatraWebRequest Create(string url)
        {
            BratatraWebRequest request = new BratatraWebRequest();

            request.PathAndQuery = new Uri(url).PathAndQuery;

            request.Host = new Uri(url).Host;
            // Port 80 is left out of the Host value, and any other port is appended, so an https
            // URL yields "host:443".
            if (new Uri(url).Port != 80)
            {
                request.Host = new Uri(url).Host + ":" + new Uri(url).Port;
            }

            // A literal address is parsed directly. Anything else, including an IPv6 literal, goes
            // to DNS resolution.
            if (NewRegex(new Uri(url).Host))
            {
                request._EndPoint = new IPEndPoint(IPAddress.Parse("" + new Uri(url).Host), new Uri(url).Port);
            }
            else
            {
                request._EndPoint = new IPEndPoint(urlGetServerIP(new Uri(url).Host), new Uri(url).Port);
            }

            return request;
        }

        static public bool NewRegex(string stray)
        {
            bool RESULT = false;
            Regex regex = new Regex(@"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5]).([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5]).([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5]).([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            MatchCollection result = regex.Matches(stray);

            if (result.Count > 0)
            {
                RESULT = true;
            }
            else
            {
                RESULT = false;
            }

            return RESULT;
        }

        public BratatraWebResponse GetResponse()
        {
            BratatraRequestHeader webRequest = new BratatraRequestHeader();

            webRequest.Host = this.Host;

            webRequest.ReadWriteTimeout = this.ReadWriteTimeout;

            webRequest.Referer = this.Referer;

            webRequest._EndPoint = this._EndPoint;
            webRequest.IsHeaders = this.IsHeaders;
            // The same WebHeaderCollection object is handed over, not a copy, so both objects
            // refer to one collection.
            webRequest.headers = this.Headers;
            webRequest.Method = this.Method;
            webRequest.IsAutomaticallyjump = this.IsAutomaticallyjump;
            webRequest.PathAndQuery = this.PathAndQuery;
            webRequest.Accept = this.Accept;
            webRequest.Range = this._Range;

            webRequest.UserAgent = this.UserAgent;

            return new BratatraWebResponse(webRequest);
        }

        /// <summary>
        /// Takes a bare host name, not a URL. Any exception, including an empty AddressList at the
        /// first index, is swallowed and null is returned. Create then passes that null to the
        /// IPEndPoint constructor, which throws ArgumentNullException.
        /// </summary>
        public static IPAddress urlGetServerIP(string url)
        {
            int num;
            IPAddress result = null;
            try
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(url);
                result = hostEntry.AddressList[0];
                // The result ends up as the last address in the list, skipping only addresses that
                // are both IPv6 site-local and multicast. If every address is skipped, the first
                // one from the line above remains.
                for (num = 0; num != hostEntry.AddressList.Length; num++)
                {
                    if (hostEntry.AddressList[num].IsIPv6SiteLocal)
                    {
                        if (hostEntry.AddressList[num].IsIPv6Multicast)
                        {
                            continue;
                        }
                    }
                    result = hostEntry.AddressList[num];
                }
            }
            catch (Exception exception)
            {
            }
            return result;
        }
    }
}
