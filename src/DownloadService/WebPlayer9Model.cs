/*
 * Prepares a download from a first request to URL: the length comes from its Content-Length
 * header, and the address gets its '+' signs turned into %20 and a referer suffix after '|'.
 * GetResponseStream later strips that suffix, substitutes the start offset into the address and
 * opens a ranged GET. Both methods replace the shared Request and Response fields.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

using WebDownload = DownloadService.WebDownload;
namespace DownloadService
{
    public class WebPlayer9Model : BratatraBaseModel
    {
        private String userId = "1095301";

        public WebPlayer9Model(string url)
            : base(url)
        {
        }

        public override bool Initialization()
        {
            try
            {

                Request = WebDownload.BratatraWebRequest.Create(URL);
                Request.Referer = this.userId;
                Request.UserAgent = WebDownload.BratatraWebRequest.DefaultUserAgent;
                Response = Request.GetResponse();
                this.Length = Convert.ToInt64(Response.Header["Content-Length"]);
                StringBuilder builder = new StringBuilder();
                 
                // For example a+b.flv becomes a%20b.flv before the suffix is added.
                builder.Append(downloadurl.Replace("+", "%20"));
                
                builder.Append("|referer=http://www.cnplayer9.com/");
                downloadurl = builder.ToString();
                return true;

            }
            catch (Exception) { }
            finally
            {
                Abort();

            }
            return false;

        }
        /// <summary>
        /// URL-encodes the text, then escapes quotes and percent signs as character references;
        /// because '&amp;' is replaced last, each '%' ends up as &amp;amp;#37;.
        /// </summary>
        private static string CheckCode(object caption)
        {
            return System.Web.HttpUtility.UrlEncode(caption as string, System.Text.Encoding.GetEncoding("utf-8"))
              .Replace("'", "&#39;")
              .Replace("%", "&#37;")
              .Replace("&", "&amp;");
        }
        /// <summary>
        /// A '{' or '}' in the stored address makes string.Format throw before any request is sent.
        /// </summary>
        public override Stream GetResponseStream(long from, long to)
        {
            // The address before the '|' referer suffix is used as a format string with the start
            // offset as {0}; the range header below still starts at 0.
            Request = WebDownload.BratatraWebRequest.Create(string.Format(downloadurl.Split('|')[0].Trim(), from));
           
            Request.Method = "GET";
            Request.Accept = "*/*";
            Request.Referer = userId;
            Request.UserAgent = WebDownload.BratatraWebRequest.DefaultUserAgent;
            Request.Headers.Add("Pragma: no-cache");
            // The end offset is inclusive, so to=99 asks for the first 100 bytes.
            Request.Headers.Add(string.Format("Range: bytes=0-{0}", to));
            Response = Request.GetResponse();
      
            return Response.GetResponseStream();

        }
        public override string GetName()
        {
            return base.GetName();
        }
    }
}
