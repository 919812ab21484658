/*
 * Turns a video page address into a direct download address and a file name. Initialization either
 * takes a qqvod token straight from the address, or scrapes the page for a subject and an ed2k
 * value and looks up the matching sector in a sector listing. Either route fills GetList with
 * candidate entries. The entry at SelectClearList is then used to fetch play information, whose
 * url field becomes downloadurl before its content length is read. GetName builds the name from
 * DownloadTitle plus the page title, or falls back to the base name.
 */
namespace DownloadService
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    public class FunshionModel : HttpBaseModel
    {
        /// <summary>
        /// Composite format whose {0} receives the subject scraped from the page, giving the
        /// address of the sector listing.
        /// </summary>
        private static string SectorInfoUrlFormat;
        /// <summary>
        /// Composite format whose {0} receives the Url of the selected GetList entry, giving the
        /// address of the play information.
        /// </summary>
        private static string PlayInfoUrlFormat;

        public FunshionModel(string url)
            : base(url, true)
        {
        }

        /// <summary>
        /// Prepended to the scraped title in GetName; a null value adds nothing, because string
        /// concatenation treats null as empty.
        /// </summary>
        public string DownloadTitle { get; set; }

        /// <summary>
        /// Returns true only after a download address was extracted and its length requested. Every
        /// other path, including any exception, returns false, and Abort is called in finally on
        /// every path.
        /// </summary>
        public override bool Initialization()
        {
            string sectorText;
            UDataClass secondItem;
            string playInfo;
            UDataClass firstItem;
            Match match;
            UDataClass item;
            string input;
            string subject;
            string ed2k;
            MatchCollection sectors;
            Match urlMatch;
            bool flag;
            try
            {
                // A qqvod token anywhere in the address skips scraping: the text from qqvod up to
                // the next '<' becomes the only entry, with id 1.
                match = Regex.Match(URL, @"(?<qqvod>qqvod[^<]+)");
                if (match.Success)
                {
                    // Every addition to GetList is bracketed by Clear/Sort, including
                    // the single-item case.
                    GetList.Clear();
                    item = new UDataClass(1L, match.Groups["qqvod"].Value, null);
                    item.Remark = MOqqkZbI656aFTw9lC2rG88.IO7KrUbf4F5;
                    GetList.Insert(item);
                    GetList.Sort();
                }
                else
                {
                    input = GetText(URL);
                    // Takes the subject non-greedily, so it stops at the first '",s:' inside an
                    // ep:{...} object in the page text.
                    match = Regex.Match(input, @"ep\s*:\{\s*subject:\s*""(?<subject>(.+?))"",s:\[?(?<s>(.+?))\]?\}");
                    if (match.Success)
                    {
                        subject = match.Groups["subject"].Value;
                        match = Regex.Match(input, @"Funshion.EP.ed2k(?<ed2k>(.+?));");
                        if (match.Success)
                        {
                            ed2k = match.Groups["ed2k"].Value;
                            // A literal '()' means the page passed an empty ed2k argument, so a
                            // fixed value replaces it before sectors are compared.
                            ed2k = ed2k == "()" ? MOqqkZbI656aFTw9lC2rG88.LPy1mDe : ed2k;
                            input = GetText(string.Format(SectorInfoUrlFormat, subject));
                            // The match is non-greedy, so the sector_info list ends at the first
                            // ']'. Each {...} item inside it is then checked in order.
                            match = Regex.Match(input, @"sector_info:\[(.+?)\]");
                            if (match.Success)
                            {
                                input = match.Groups[1].Value;
                                foreach (Match sector in Regex.Matches(input, @"\{(?<sector_item>.+?)\}"))
                                {
                                    sectorText = sector.Groups["sector_item"].Value;
                                    match = Regex.Match(sectorText, "");
                                    // Sectors whose compared value differs from ed2k are skipped.
                                    // Clearing happens only once a match is found, and the break
                                    // stops at the first matching sector.
                                    if (!match.Success || match.Groups[""].Value != ed2k)
                                    {
                                        continue;
                                    }
                                    GetList.Clear();
                                    match = Regex.Match(sectorText, "");
                                    if (match.Success)
                                    {
                                        firstItem = new UDataClass(1L, match.Groups["sec_name"].Value, null);
                                        firstItem.Remark = "";
                                        GetList.Insert(firstItem);
                                        // The second entry, with id 2, is added only when its
                                        // group is non-empty, so this route leaves one or two
                                        // entries.
                                        if (!string.IsNullOrEmpty(match.Groups[""].Value))
                                        {
                                            secondItem = new UDataClass(2L, match.Groups[""].Value, null);
                                            secondItem.Remark = MOqqkZbI656aFTw9lC2rG88.d8pVwCaSgJE;
                                            GetList.Insert(secondItem);
                                        }
                                    }
                                    GetList.Sort();
                                    break;
                                }
                            }
                            else
                            {
                                // When the first listing has no sector_info block, a second
                                // address built from the same subject is tried with the same
                                // matching rules. This route adds at most one entry, again with id
                                // 1.
                                input = GetText(string.Format(MOqqkZbI656aFTw9lC2rG88.vQqt8J4, subject));
                                match = Regex.Match(input, @"sector_info:\[(.+?)\]");
                                if (match.Success)
                                {
                                    input = match.Groups[1].Value;
                                    sectors = Regex.Matches(input, @"\{(?<sector_item>.+?)\}");
                                    foreach (Match sector in sectors)
                                    {
                                        sectorText = sector.Groups["sector_item"].Value;
                                        match = Regex.Match(sectorText, "");
                                        if (!match.Success || match.Groups[""].Value != ed2k)
                                        {
                                            continue;
                                        }
                                        GetList.Clear();
                                        match = Regex.Match(sectorText, "");
                                        if (match.Success)
                                        {
                                            item = new UDataClass(1L, match.Groups["qqvod"].Value, null);
                                            item.Remark = MOqqkZbI656aFTw9lC2rG88.IO7KrUbf4F5;
                                            GetList.Insert(item);
                                        }
                                        GetList.Sort();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // An empty list means no route found an entry, so the method returns false without
                // requesting play information.
                if (GetList.Count > 0)
                {
                    // -1 means nothing is selected, so the first entry after sorting, at index 0,
                    // is used.
                    if (SelectClearList == -1)
                    {
                        SelectClearList = 0;
                    }
                    playInfo = GetText(string.Format(PlayInfoUrlFormat, GetList[SelectClearList].Url));
                    // The url value runs up to the first comma and must be followed by a quote and
                    // a comma. The next match keeps only its first run of characters that are not
                    // double quotes: for example, a captured abc"def yields abc.
                    match = Regex.Match(playInfo, @"url""\s*:\s*""(?<url>[^,]+)"",");
                    if (match.Success)
                    {
                        urlMatch = Regex.Match(match.Groups["url"].Value, @"[^\""]+");
                        if (urlMatch.Success)
                        {
                            downloadurl = urlMatch.Groups[0].Value.Replace(MOqqkZbI656aFTw9lC2rG88.Of9uQukFp, MOqqkZbI656aFTw9lC2rG88.c5LS942trd);
                            // The length is read from the address after the replacement, so the
                            // assignment must come before this call.
                            GetContentLength(downloadurl);
                            flag = true;
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
                flag = false;
            }
            finally
            {
                Abort();
            }
            return flag;
        }

        /// <summary>
        /// Matches the page's absolute address with UTF-8, applies a text replacement to group 1,
        /// prefixes DownloadTitle and passes the result through Newname. A null or failed match
        /// falls back to the base name.
        /// </summary>
        public override string GetName()
        {
            Match match;
            match = GetTitle(MUri.AbsoluteUri, MOqqkZbI656aFTw9lC2rG88.osMxWmQP7A, Encoding.UTF8, null);
            if (match != null && match.Success)
            {
                return BratatraBaseModel.Newname(DownloadTitle + match.Groups[1].Value.Replace(MOqqkZbI656aFTw9lC2rG88.DWwHMwUtENNsml9GW, MOqqkZbI656aFTw9lC2rG88.tyPHfa7EUK));
            }
            return base.GetName();
        }
    }
}
