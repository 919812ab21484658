/*
 * Finds an flv address in a video page and records it as the single download entry. Initialization
 * fetches the page, matches the path, and rebuilds it on one fixed host. It then requests the
 * length and stores the address in GetList keyed by that length. Abort is called in every outcome,
 * and failure returns false.
 */
using System;
using System.Text.RegularExpressions;
namespace DownloadService
{
    public class YoukuModel : HttpBaseModel
    {
        public YoukuModel(string downloadurl) : base(downloadurl, true) { }
        //http://v.youku.com/v_show/id_XNTkzMjk1NTY4.html
        public override bool Initialization()
        {
            try
            {
                string html = GetText(URL);
                // Group 2 is the flv path; the host prefix in group 1 must be there and is dropped
                // so both hosts map to one form.
                Match m = Regex.Match(html, "(http://www.media-relay.example/show_img.php|http://other.cdn-youku.com/play/FileTools/index.php)(.*?\\.flv)");
                if (m.Success)
                {
                    downloadurl = string.Format("http://www.media-relay.example/show_img.php{0}", m.Groups[2].Value);
                    GetContentLength(downloadurl);
                    GetList.Clear();
                    GetList.Insert(new UDataClass(Length, downloadurl));
                    GetList.Sort();
                    // When a response came back, downloadurl becomes the address that answered,
                    // which can differ from the built one after a redirect.
                    if (Response != null)
                    {
                        downloadurl = this.Response.ResponseUri.ToString();
                    }
                    return true;
                }
            }
            catch (Exception) { }
            finally { this.Abort(); }
            return false;
        }
    }
}
