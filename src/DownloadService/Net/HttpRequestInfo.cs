/*
 * Holds the settings of one HTTP request and renders them as text in ToString, which appends the
 * method, path, header values and the Headers collection in a fixed order. Referer and Cookie turn
 * null or empty input into null, so ToString appends nothing for them when unset.
 */
using System.Net;
using System.Text;

namespace DownloadService.Net
{
    internal class HttpRequestInfo
    {
        private string referer;
        private string cookie;

        /// <summary>
        /// KeepAlive starts on, and UserAgent and Method start as empty strings, while Headers,
        /// Path and Host stay null until assigned.
        /// </summary>
        public HttpRequestInfo()
        {
            KeepAlive = true;
            UserAgent = "";
            Method = "";
        }

        public bool KeepAlive { get; set; }

        public string Path { get; set; }

        public string Host { get; set; }

        public IPEndPoint EndPoint { get; set; }

        public string UserAgent { get; set; }

        public bool AllowAutoRedirect { get; set; }

        public string ContentType { get; set; }

        public string Method { get; set; }

        public string Body { get; set; }

        public WebHeaderCollection Headers { get; set; }

        public string Referer
        {
            get
            {
                return referer;
            }
            set
            {
                // A null or empty value is stored as null.
                if (string.IsNullOrEmpty(value))
                    referer = null;
                else if (!value.Contains(""))
                    referer = string.Concat("", value, "");
                else
                    referer = value;
            }
        }

        public string Cookie
        {
            get
            {
                return cookie;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    cookie = null;
                else if (!value.Contains(""))
                    cookie = string.Concat("", value, "");
                else
                    cookie = value;
            }
        }

        public string AdditionalLines { get; set; }

        public int Timeout { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append(Method);
            builder.Append("");
            builder.Append(Path);
            builder.Append("");
            builder.Append("");
            // Adding the enum value to a string yields its name, so this appends the text Accept.
            builder.Append(HttpRequestHeader.Accept + "");
            builder.Append(UserAgent + "");
            builder.Append(AdditionalLines);
            builder.Append(Referer);
            builder.AppendFormat("", Host);
            builder.Append(Cookie);
            // The constructor never sets Headers, so it must be assigned before ToString is
            // called, or this line throws NullReferenceException.
            builder.Append(Headers.ToString());

            return builder.ToString();
        }
    }
}
