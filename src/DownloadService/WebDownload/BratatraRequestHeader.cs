using System.Net;
using System.Text;

namespace DownloadService.Bratatra.WebDownload
{
    /// <summary>
    /// The settings of one raw-socket request, as BratatraWebRequest.GetResponse hands them on;
    /// ToString renders them as the request text.
    /// </summary>
    public class BratatraRequestHeader
    {
        public string Host;
        public int ReadWriteTimeout;
        /// <summary>A whole header line ending in CRLF, or null.</summary>
        public string Referer;
        public IPEndPoint _EndPoint;
        public bool IsHeaders;
        public WebHeaderCollection headers;
        public string Method;
        public bool IsAutomaticallyjump;
        public string PathAndQuery;
        public string Accept;
        /// <summary>A whole header line ending in CRLF, or null.</summary>
        public string Range;
        /// <summary>A whole header line ending in CRLF, or null.</summary>
        public string UserAgent;

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Method).Append(' ').Append(PathAndQuery).Append(" HTTP/1.1\r\n");
            builder.Append("Host: ").Append(Host).Append("\r\n");
            builder.Append("Accept: ").Append(Accept).Append("\r\n");
            builder.Append(Referer);
            builder.Append(UserAgent);
            builder.Append(Range);
            if (IsHeaders && headers != null)
            {
                foreach (string name in headers.AllKeys)
                {
                    builder.Append(name).Append(": ").Append(headers[name]).Append("\r\n");
                }
            }
            builder.Append("Connection: close\r\n");
            builder.Append("\r\n");
            return builder.ToString();
        }
    }
}
