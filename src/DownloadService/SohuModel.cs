/*
 * Turns a video page into one download entry by reading the page's vid attribute, querying a flash
 * action endpoint with it, and taking the ip field from the reply as the download address. On
 * success the entry is preselected. GetName falls back to the base name when the address holds no
 * title segment.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace DownloadService
{
    /// <summary>
    /// 来自搜狐的下载对象类
    /// </summary>
    public class SohuModel : HttpBaseModel
    {
        public SohuModel(string url)
            : base(url, true)
        {
        }
 
        public override bool Initialization()
        {
            try
            {
                //http://my.tv.sohu.com/u/vw/2332170
                string source = HttpBaseModel.GetText(URL);
                Match match = Regex.Match(source, "vid=\"(?<vid>[^\"]+)\"");
                if (match.Success)
                {
                    string source1 = HttpBaseModel.GetText(string.Format(@"http://hot.vrs.sohu.com/vrs_flash.action?vid={0}&ver=31&ssl=1&geo=6&user=3276440819&passport=", match.Groups["vid"].Value), Encoding.UTF8);
                    // The lazy .*? pairs each ip field with the nearest following fiId field
                    // closed by a brace, so a reply with no fiId after ip fails here even if ip is
                    // present.
                    match = Regex.Match(source1, "\"ip\":\"(?<ip>[^\"]+)\".*?\"fiId\":\"(?<fi>[^\"]+)\"\\}");
                    if (match.Success)
                    {
                        downloadurl = match.Groups["ip"].Value;
                        GetContentLength(downloadurl);
                        GetList.Clear();
                        GetList.Insert(new UDataClass(Length, downloadurl, null));
                        GetList.Sort();
                        // Sets the selection to the first entry only if none was chosen yet (-1),
                        // so an earlier choice is kept.
                        if (GetList.Count > 0 && SelectClearList == -1)
                            SelectClearList = 0;
                        return true;
                    }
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

        public override string GetName()
        {
            Match match = HttpBaseModel.GetTitle(MUri.AbsoluteUri, @"u/vw/[^/]+/(?<title>[\w\d]+)",
                Encoding.UTF8, null);
            if (match != null)
            {
                if (match.Success)
                {
                    return match.Groups["title"].Value;
                }
            }
            return base.GetName();
        }
    }
}
