/*
 * Turns a page link or a gvod link into a direct video download address. Initialization first
 * rewrites gvod links through GetGvodUrl, then queries a remote API and pulls a subtitle URL and
 * pairs of definition and play URL from its reply. It fills GetList with these pairs, sorts it,
 * picks the entry at SelectClearList, probes that address and keeps the final response URI. Every
 * failure ends in false, and Abort runs on every path.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace DownloadService
{
    public class XunLaiYunModel : HttpBaseModel
    {
        /// <summary>
        /// Set once in the constructor; it decides whether URL goes through GetGvodUrl first, and
        /// Dmode reports it.
        /// </summary>
        private Downloadmode mode;

        public XunLaiYunModel(string url, Downloadmode mode)
            : base(url, true)
        {
            this.mode = mode;
        }

        public override Downloadmode Dmode => mode;

        /// <summary>
        /// Returns true only when the reply holds at least one definition and play URL pair;
        /// exceptions are swallowed and give false.
        /// </summary>
        public override bool Initialization()
        {
            try
            {
                String url = null;
                if (mode == Downloadmode.gvod)
                {
                    url = GetGvodUrl(URL);
                    if(url == null)
                    {
                        return false;
                    }
                }
                else
                {
                    url = URL;
                }
                String text = GetText("http://api.vod.xunlei.com/req_get_method_vod?url=" + HttpUtility.UrlEncode(url), null, Encoding.UTF8);
                String sub = null;
                // The subtitle is fetched once, and the same text is attached to every list entry.
                Match match = Regex.Match(text, "subtitle_url\":\"([^\"]*)");
                if (match.Success)
                {
                    sub = subtitle.GetSubtitle(match.Groups["1"].Value, Encoding.UTF8);
                }
                // The lazy .*? pairs each definition with the nearest play URL after it, so a
                // reply holding definition":2 and then playurl":"a" yields the entry (2, "a").
                MatchCollection matches = Regex.Matches(text, "definition\":(\\d+).*?playurl\":\"([^\"]*)");
                if (matches.Count > 0)
                {
                    // The list is cleared only when matches exist, so a reply without them leaves
                    // the old list in place.
                    GetList.Clear();
                    foreach(Match item in matches)
                    {
                        String playUrl = item.Groups["2"].Value;
                        Int64 definition = Convert.ToInt64(item.Groups["1"].Value);
                        GetList.Insert(new UDataClass(definition, playUrl, sub));
                    }
                    GetList.Sort();
                    downloadurl = GetList[SelectClearList].Url;
                    // After the probe, Response.ResponseUri holds the address reached after any
                    // redirects, and the download uses that address.
                    GetContentLength(downloadurl);
                    if (Response.ResponseUri != null)
                    {
                        downloadurl = Response.ResponseUri.ToString();
                    }
                    return true;
                }
            }
            catch (Exception)
            { }
            finally
            {
                Abort();
            }
            return false;
        }

        /// <summary>
        /// Each failed step returns null. The greedy first pattern takes everything between "URL="
        /// and the last "url=", and that text is sent to the decode service as it is.
        /// </summary>
        private static String GetGvodUrl(Object link)
        {
            String url = (String)link;
            Match match = Regex.Match(url, "URL=(.*)url=(.*)");
            if (!match.Success)
            {
                return null;
            }
            String encoded = match.Groups["1"].Value;
            String decoded = HttpBaseModel.GetText("http://api.vod.xunlei.com/common/decode_xlvod?jsonp=parent.vod_decode&userid=0&url=" + encoded, Encoding.Default);
            if (decoded == null)
            {
                return null;
            }
            // The address ends at the first &, two-character percent escape or MD5=.
            match = Regex.Match(decoded, "URL=(.*?)((&|%.{2}|MD5=|&time))");
            if (!match.Success)
            {
                return null;
            }
            String address = match.Groups["1"].Value;
            // Addresses without the marker are URL-decoded and returned. Others are rebuilt from
            // the encoded part and the last path segment of the original link, so a link ending in
            // "/x.mp4" adds "/x.mp4".
            if (!address.Contains("c3VidGl0bGVkb3dubG9hZA"))
            {
                return HttpUtility.UrlDecode(address);
            }
            int slash = url.LastIndexOf('/');
            if (slash == -1)
            {
                return null;
            }
            return "http://gvodparse.funshion.com/vod/playurl?url=" + encoded + url.Substring(slash);
        }

        /// <summary>
        /// Returns "" on any error, so callers get empty text instead of an exception. The Referer
        /// is set only when R is not null, and the UserAgent only when it is not empty.
        /// </summary>
        public static String GetText(String url, String R, Encoding edg, String UserAgent = null)
        {
            String text = "";
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            Stream stream = null;
            try
            {
                {
                    request = (HttpWebRequest)WebRequest.Create(url);
                    if (R != null) request.Referer = R;
                    if (!String.IsNullOrEmpty(UserAgent)) request.UserAgent = UserAgent;
                    response = (HttpWebResponse)request.GetResponse();
                    stream = response.GetResponseStream();
                    StreamReader reader = new StreamReader(stream, edg);
                    text = reader.ReadToEnd();
                }
            }
            catch (Exception)
            { }
            finally
            {
                // Resources are closed in the reverse order they were acquired, on success and on
                // error alike.
                if (stream != null)
                    stream.Close();
                if (response != null)
                    response.Close();
                if (request != null)
                    request.Abort();
            }
            return text;
        }
    }
}
