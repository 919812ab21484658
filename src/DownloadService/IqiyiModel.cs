/*
 * Resolves a page address to one direct video link. The page text is searched for a numeric tvId
 * and a quoted vid, both are placed into a cache query, and the mp4 address in its reply becomes
 * the only entry of GetList. GetName trims the page title for use as a name.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace DownloadService
{
    public class IqiyiModel : HttpBaseModel
    {
        public IqiyiModel(string url)
            : base(url, true)
        {
        }

        public override bool Initialization()
        {
            string tvId = "";
            string vid = "";
            bool found = false;
            var text = HttpBaseModel.GetText(URL, Encoding.UTF8);
            Match match = Regex.Match(text, @"""tvId""\s*:\s*(\d+)");
            if (match.Success)
            {
                tvId = match.Groups[1].Value;
                found = true;
            }
            // The vid must sit in quotes and hold only word characters; without it found is
            // cleared, so both ids are needed.
            match = Regex.Match(text, @"""vid""\s*:\s*""(\w+)""");
            if (match.Success)
            {
                vid = match.Groups[1].Value;
            }
            else
            {
                found = false;
            }
            // This return comes before the try block, so Abort is not reached on this path.
            if (!found)
            {
                return false;
            }
            // The finally block runs Abort on every exit from here, including the early false
            // returns.
            try
            {
                text = HttpBaseModel.GetText(string.Format("http://cache.video.qiyi.com/jp/vi/{0}/{1}/?callback=writeCallback", tvId, vid), Encoding.UTF8);
                if (string.IsNullOrEmpty(text))
                {
                    return false;
                }
                // The capture stops at the closing quote, so later fields are not taken in.
                match = Regex.Match(text, @"""mp4"":""([^""]+)"",");
                if (!match.Success)
                {
                    return false;
                }
                downloadurl = match.Groups[1].Value;
                GetContentLength(downloadurl);
                // Clearing first leaves GetList holding just this one link after a repeated call.
                GetList.Clear();
                GetList.Insert(new UDataClass(Length, downloadurl, null));
                GetList.Sort();
                return true;
            }
            finally
            {
                Abort();
            }
        }

        public override string GetName()
        {
            Match match = GetTitle(MUri.AbsoluteUri, "<title>([^<]+)</title>", Encoding.UTF8, null);
            // When no title matches, or GetTitle gives null, the base name is used instead.
            if (match != null && match.Success)
                return match.Groups[1].Value.Replace("_全集_爱奇艺", "");
            return base.GetName();
        }
    }
}
