/*
 * Wraps HttpWebRequest for one download source. Initialization reads the URL's Content-Length and
 * stores a single entry in the play list. GetResponseStream then opens the body, optionally from a
 * byte offset via a Range header. Request and Response are instance state shared by
 * GetContentLength, GetResponseStream and Abort, so Abort releases whichever connection was opened
 * last. Initialization sets downloadurl, so it has to run before GetResponseStream. The static
 * helpers fetch a page as text or scan it for a regex, each with its own request that is closed in
 * finally.
 */
namespace DownloadService
{
    using System;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;

    public class HttpBaseModel : IDownloadModel
    {
        /// <summary>
        /// Set once by the static constructor; if the lookup finds nothing it stays null and
        /// AddRange adds no header.
        /// </summary>
        private static MethodInfo addRangeMethod;
        /// <summary>
        /// Copied from URL by Initialization and used by GetResponseStream, which therefore needs
        /// Initialization to have run first.
        /// </summary>
        protected string downloadurl;
        /// <summary>
        /// Shared with Response by GetContentLength, GetResponseStream and Abort; whichever method
        /// ran last owns the open connection until Abort.
        /// </summary>
        protected HttpWebRequest Request;
        protected HttpWebResponse Response;
        private long length;
        private string url;
        private Uri uri;
        private PlayList playList;
        private int selectIndex;
        private string severName;
        private bool isSubtitle;
        private Action<long> onSpeed;
        /// <summary>
        /// With AutoInit false a fixed localhost Uri is stored, so the Uri constructor never parses
        /// downloadurl and a value that is not an absolute URI does not throw here.
        /// </summary>
        public HttpBaseModel(string downloadurl, bool AutoInit = true)
        {
            this.playList = new PlayList();
            this.URL = downloadurl;
            if (AutoInit)
            {
                this.uri = new Uri(downloadurl);
            }
            else
            {
                this.uri = new Uri("http://localhost/");
            }
        }

        public virtual void Abort()
        {
            // The response is closed before the request is aborted; both are then nulled, so a
            // second Abort call does nothing.
            if (this.Response != null)
            {
                this.Response.Close();
            }
            if (this.Request != null)
            {
                this.Request.Abort();
            }
            this.Request = null;
            this.Response = null;
        }

        /// <summary>
        /// Adds a Range header through HttpWebRequest's own non-public AddRange("bytes", from, to).
        /// A "to" of zero means open-ended, so from=500,to=0 asks for bytes from 500 to the end.
        /// </summary>
        public static void AddRange(HttpWebRequest Request, long from, long to)
        {
            string end = "";
            if (to != 0L)
            {
                end = to.ToString();
            }
            // If the reflection lookup failed, no Range header is sent and the server returns the
            // whole body.
            if (addRangeMethod != null)
            {
                addRangeMethod.Invoke(Request, new object[] { "bytes", from.ToString(), end });
            }
        }

        public virtual void Kill()
        {
        }

        /// <summary>
        /// Returns false on any exception. The finally block calls Abort in both cases, which
        /// closes the probe connection opened by GetContentLength. The play list is cleared and
        /// holds exactly one entry only after a successful probe.
        /// </summary>
        public virtual bool Initialization()
        {
            bool flag;
            try
            {
                this.downloadurl = this.URL;
                this.GetContentLength(this.URL);
                this.GetList.Clear();
                this.GetList.Insert(new UDataClass(this.length, this.downloadurl, null));
                this.GetList.Sort();
                flag = true;
            }
            catch (Exception)
            {
                flag = false;
            }
            finally
            {
                this.Abort();
            }
            return flag;
        }

        public virtual void GetContentLength(string nurl)
        {
            this.Request = WebRequest.Create(nurl) as HttpWebRequest;
            // The timeout is in milliseconds, so one second. A null Proxy makes the request skip
            // the default system proxy.
            this.Request.Timeout = 1000;
            this.Request.Proxy = null;
            this.Response = (HttpWebResponse) this.Request.GetResponse();
            // A missing header gives null, which Convert.ToInt64 turns into 0, so Length is 0
            // rather than an error.
            this.length = Convert.ToInt64(this.Response.Headers["Content-Length"]);
        }

        public static string GetText(string url)
        {
            // Stays empty unless the whole body is read, so any failure returns an empty string.
            string str = "";
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            Stream responseStream = null;
            try
            {
                request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = 2000;
                request.Proxy = null;
                response = request.GetResponse() as HttpWebResponse;
                responseStream = response.GetResponseStream();
                int count = 0;
                StringBuilder builder = new StringBuilder();
                byte[] bytes = new byte[0x400];
                while ((count = responseStream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    // ASCII decoding turns every byte above 0x7F into '?', so non-ASCII text is
                    // lost here; the overload that takes an Encoding keeps it.
                    builder.Append(Encoding.ASCII.GetString(bytes, 0, count));
                }
                str = builder.ToString();
                // The finally block still runs after this return and closes the stream, the
                // response and the request.
                return str;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (responseStream != null)
                {
                    responseStream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
                if (request != null)
                {
                    request.Abort();
                }
            }
            return str;
        }

        /// <summary>
        /// Same as GetText(url) but decodes with the given encoding; a multi-byte character split
        /// across two 1024-byte reads is kept whole by the decoder.
        /// </summary>
        public static string GetText(string url, Encoding edg)
        {
            string str = "";
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            Stream responseStream = null;
            try
            {
                request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = 2000;
                request.Proxy = null;
                response = request.GetResponse() as HttpWebResponse;
                responseStream = response.GetResponseStream();
                int count = 0;
                StringBuilder builder = new StringBuilder();
                byte[] bytes = new byte[0x400];
                Decoder decoder = edg.GetDecoder();
                // Sized to the most chars 1024 bytes can decode to, so GetChars never overflows
                // this buffer.
                char[] chars = new char[edg.GetMaxCharCount(bytes.Length)];
                while ((count = responseStream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    builder.Append(chars, 0, decoder.GetChars(bytes, 0, count, chars, 0));
                }
                str = builder.ToString();
                return str;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (responseStream != null)
                {
                    responseStream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
                if (request != null)
                {
                    request.Abort();
                }
            }
            return str;
        }

        /// <summary>
        /// Returns the first match of regex, or null if there is none or the request fails. _Action
        /// only gets the full text when the whole body was read without a match.
        /// </summary>
        public static Match GetTitle(string url, string regex, Encoding eng, Action<string> _Action = null)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            Stream responseStream = null;
            try
            {
                request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = 2000;
                request.Proxy = null;
                response = request.GetResponse() as HttpWebResponse;
                responseStream = response.GetResponseStream();
                int count = 0;
                StringBuilder builder = new StringBuilder();
                byte[] bytes = new byte[0x400];
                Decoder decoder = eng.GetDecoder();
                char[] chars = new char[eng.GetMaxCharCount(bytes.Length)];
                while ((count = responseStream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    builder.Append(chars, 0, decoder.GetChars(bytes, 0, count, chars, 0));
                    // The regex runs on everything read so far, so a match that spans two
                    // 1024-byte chunks is found once the second chunk is appended. Reading stops
                    // at the first match, and the rest of the body is never downloaded.
                    Match match = Regex.Match(builder.ToString(), regex);
                    if (match.Success)
                    {
                        return match;
                    }
                }
                if (_Action != null)
                {
                    _Action(builder.ToString());
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (responseStream != null)
                {
                    responseStream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
                if (request != null)
                {
                    request.Abort();
                }
            }
            return null;
        }

        public virtual Stream GetResponseStream(long from, long to)
        {
            this.Request = WebRequest.Create(this.downloadurl) as HttpWebRequest;
            this.Request.Timeout = 1000;
            this.Request.Proxy = null;
            // Offset 0 sends no Range header. A positive offset asks for an open-ended range, for
            // example from=500 asks for bytes 500 to the end. The to argument is not used.
            if (from > 0L)
            {
                AddRange(this.Request, from, 0L);
            }
            // Request and Response are kept on the instance, so the caller must call Abort when
            // done with the returned stream.
            this.Response = (HttpWebResponse) this.Request.GetResponse();
            return this.Response.GetResponseStream();
        }

        static HttpBaseModel()
        {
            // Looked up once by reflection because the public AddRange overloads take numbers, and
            // an open end is passed here as an empty string.
            addRangeMethod = typeof(HttpWebRequest).GetMethod("AddRange", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, new Type[] { typeof(string), typeof(string), typeof(string) }, null);
        }

        public virtual string GetName()
        {
            string[] strArray = this.URL.Split(new char[] { '|' });
            string str = strArray[0].Substring(strArray[0].LastIndexOf("/") + 1);
            int num = str.LastIndexOf("?");
            // No '?' (-1) or a '?' at index 0 keeps the whole segment, so "?id=3" is returned
            // unchanged.
            if (num <= 0)
            {
                num = str.Length;
            }
            return str.Substring(0, num);
        }

        public string URL
        {
            get
            {
                return this.url;
            }
            protected set
            {
                this.url = value;
            }
        }

        public long Length
        {
            get
            {
                return this.length;
            }
            protected set
            {
                this.length = value;
            }
        }

        public Uri MUri
        {
            get
            {
                return this.uri;
            }
            protected set
            {
                this.uri = value;
            }
        }

        public PlayList GetList
        {
            get
            {
                return this.playList;
            }
        }

        /// <summary>
        /// Clamps the stored index into the list, for example 5 with 3 entries gives 2 and -4 gives
        /// 0. With an empty list, any positive stored index returns -1.
        /// </summary>
        public int SelectClearList
        {
            get
            {
                if (this.selectIndex <= 0)
                {
                    return 0;
                }
                if (this.selectIndex >= this.playList.Count)
                {
                    return (this.playList.Count - 1);
                }
                return this.selectIndex;
            }
            set
            {
                this.selectIndex = value;
            }
        }

        public Action<long> OnSpeed
        {
            get
            {
                return this.onSpeed;
            }
            set
            {
                this.onSpeed = value;
            }
        }

        /// <summary>
        /// The base model always reports Local; subclasses can override this.
        /// </summary>
        public virtual Downloadmode Dmode
        {
            get
            {
                return Downloadmode.Local;
            }
        }

        public string SeverName
        {
            get
            {
                return this.severName;
            }
            protected set
            {
                this.severName = value;
            }
        }

        public bool Issubtitle
        {
            get
            {
                return this.isSubtitle;
            }
            set
            {
                this.isSubtitle = value;
            }
        }
    }
}
