/*
 * Resolves a LeTV page address into a direct media URL and a display name. The page is scanned for
 * a vplay identifier that names a script variable holding a list address, and that list supplies
 * quality entries with sizes, which fill GetList and are sorted. The entry at SelectClearList is
 * fetched, and its first http: URL becomes downloadurl. Initialization then probes that URL for
 * its length, follows any redirect, and aborts the probe request on every exit.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace DownloadService
{
    public class LeTVDownloadModel : HttpBaseModel
    {
        public LeTVDownloadModel(string url)
            : base(url, true)
        {
        }

        #region 基类
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Initialization()
        {
            try
            {
                // An empty result ends initialization with false before any length request is
                // made.
                downloadurl = GetDownloadUrl();
                if (string.IsNullOrEmpty(downloadurl))
                {
                    return false;
                }
                GetContentLength(downloadurl);
                // GetContentLength fills Response, and ResponseUri holds the final address after a
                // server redirect, so downloadurl is replaced with it.
                if (Response.ResponseUri != null)
                {
                    downloadurl = Response.ResponseUri.ToString();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Runs on success, on the early false return and on exceptions, so the probe
                // request is always aborted.
                Abort();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetName()
        {
            string name = null;
            // The callback reads the page's title element and keeps the text up to the first
            // underscore in name, so "Show_Part" gives "Show".
            var title = GetTitle(MUri.AbsoluteUri, "<title>(?<title>[\\S]+)(?= - LeTV)", Encoding.UTF8, text =>
            {
                var match = Regex.Match(text, "<title>(?<title>[^<]+)</title>");
                if (match.Success)
                {
                    match = Regex.Match(match.Groups["title"].Value, "(?<title>[^_]+)");
                    if (match.Success)
                    {
                        name = match.Groups["title"].Value;
                    }
                }
            });
            // With no result from GetTitle, the name taken by the callback is used, or else the
            // base name.
            if (title == null)
            {
                if (name != null)
                {
                    return name;
                }
                return base.GetName();
            }
            if (title.Success)
            {
                return title.Groups["title"].Value;
            }
            return base.GetName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Down520Url()
        {
            var playerdata = GetText(MUri.AbsoluteUri);
            // The captured identifier is the name of a script variable whose value is the list
            // address.
            var playonmach = Regex.Match(playerdata, "vplay:([\\S]+)\">");
            if (playonmach.Success)
            {
                // For identifier abc this builds the pattern var abc=([^,;]+), which captures the
                // value up to the next comma or semicolon.
                var listurl = string.Format("var {0}=([^,;]+)", playonmach.Groups["1"].Value);
                var listdata = GetText(Regex.Match(playerdata, listurl).Groups[1].Value);
                var matchs = Regex.Matches(listdata, "nameArr=encode\\(\"([^\"]+)\",(?<size>\\d+)");
                GetList.Clear();
                foreach (Match match in matchs)
                {
                    // Each entry's address is fetched with its quotes stripped, and the first
                    // http: URL in the reply is stored; entries without one are skipped.
                    var playinfo = GetText(match.Groups["1"].Value.Replace("\"", ""));
                    var urlmats = Regex.Matches(playinfo, "(?<url>http:[^\"]+)");
                    if (urlmats.Count <= 0)
                    {
                        continue;
                    }
                    long playportsize = Convert.ToInt64(match.Groups["size"].Value);
                    var playport = urlmats[0].Groups["url"].Value.Replace("\"", "");
                    GetList.Insert(new UDataClass(playportsize, playport, null));
                }
                GetList.Sort();
                // Picks the first sorted entry when no quality has been selected yet.
                if (GetList.Count > 0 && SelectClearList == -1)
                {
                    SelectClearList = 0;
                }
            }
            return GetList[SelectClearList].Url;
        }
        #endregion
        #region 方法
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDownloadUrl()
        {
            var playerdata = GetText(MUri.AbsoluteUri);
            var playonmach = Regex.Match(playerdata, "vplay:([\\S]+)\">");
            if (!playonmach.Success)
            {
                return null;
            }
            var listurl = string.Format("var {0}=([^,;]+)", playonmach.Groups["1"].Value);
            var listdata = GetText(Regex.Match(playerdata, listurl).Groups[1].Value);
            // Each match yields a quoted address and a numeric size.
            var matchs = Regex.Matches(listdata, "nameArr=encode\\(\"([^\"]+)\",(?<size>\\d+)");
            GetList.Clear();
            foreach (Match match in matchs)
            {
                // Only the raw entry address is stored here; it is resolved below, and only for
                // the selected entry.
                GetList.Insert(new UDataClass(Convert.ToInt64(match.Groups["size"].Value), match.Groups["1"].Value, null));
            }
            GetList.Sort();
            if (GetList.Count <= 0)
            {
                return null;
            }
            // Quotes are removed before the request; the reply must contain an http: URL, or null
            // is returned.
            var playdata = GetText(GetList[SelectClearList].Url.Replace("\"", ""));
            var urlmatch = Regex.Match(playdata, "(?<url>http:[^\"]+)");
            if (!urlmatch.Success)
            {
                return null;
            }
            return urlmatch.Groups["url"].Value.Replace("\"", "");
        }
        #endregion
    }
}
