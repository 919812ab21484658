/*
 * Resolves a video page into one direct media address. The page is fetched, and regular
 * expressions pull out its script title and a numeric id. A player page is then requested from
 * those two values, and the media source found there becomes the single download entry.
 * Initialization drives this and reports success as a bool, while GetName derives a display name
 * from the address.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace DownloadService
{
    /// <summary>
    /// 来自芒果的下载对象类
    /// </summary>
    public class Hunantv : HttpBaseModel
    {
        public Hunantv(string url)
            : base(url, true)
        {

        }

        public override bool Initialization()
        {
            try
            {
                //http://www.hunantv.com/v/1/91083/f/116275.html
                //http://www.hunantv.com/v/1/91083/f/116275.html 
                //http://v.hunantv.com/play/too/424.html?mid=91083&reload&src=&src_url=&rand_from=&use_orange=&extra= 
                string source = HttpBaseModel.GetText(URL, Encoding.Default);
                // The title assigned in the page's script is reused below as the path segment of
                // the player page, not as a display name.
                Match match = Regex.Match(source, "document.title='(?<name>[^']+)'");
                if (match.Success)
                {
                    string name = match.Groups["name"].Value;
                    match = Regex.Match(source, "/v/(?<class>\\d+)/(?<mid>\\d+)/f/(?<fid>\\d+).html");
                    if (match.Success)
                    {
                        string mid = match.Groups["mid"].Value;
                        string url = string.Format("http://v.hunantv.com/play/too/{0}.html?mid={1}&reload&src=&src_url=&rand_from=&use_orange=&extra=", name, mid);
                        source = HttpBaseModel.GetText(url, Encoding.Default);
                        match = Regex.Match(source, "source:\"(?<src>[^\"]+)\"");
                        if (match.Success)
                        {
                            downloadurl = match.Groups["src"].Value;
                            GetContentLength(downloadurl);
                            GetList.Clear();
                            GetList.Insert(new UDataClass(Length, downloadurl, null));
                            // The list entry already holds the matched source; only downloadurl is
                            // replaced by the response's final address when one is known.
                            if (Response.ResponseUri != null)
                            {
                                downloadurl = Response.ResponseUri.ToString();
                            }
                            return true;
                        }
                    }

                }
            }
            catch (Exception)
            { }
            finally
            {
                // Runs on success and failure alike, so the connection is released before
                // returning; any exception is swallowed and the method returns false.
                Abort();
            }
            return false;

        }

        public override string GetName()
        {
            Match match;


            match = HttpBaseModel.GetTitle(MUri.AbsoluteUri, @"idx_(?<title>[\w]+).htm",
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
