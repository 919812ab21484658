/*
 * Finds a video id, asks a lookup service for the real media address, and stores that address as
 * the only download entry. Initialization looks for the id first in the given address and
 * otherwise in the fetched page, then reads the first url element of the service's XML reply.
 * GetName tries a title pattern on the address and falls back to the base name.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace DownloadService
{
    /// <summary>
    /// 来自腾讯的下载对象类
    /// </summary>
    public class QQModel : HttpBaseModel
    {
        public QQModel(string url)
            : base(url, true)
        {
        }

        public override bool Initialization()
        {
            try
            {
                string text = "";
                // Checking the address first avoids a page download when the id is already in the
                // query string.
                Match match = Regex.Match(URL, @"vid=(?<value>[\w|\d]+)");
                if (match.Success)
                {
                    text = match.Groups["value"].Value;
                }
                else
                {
                    string html = HttpBaseModel.GetText(URL);
                    match = Regex.Match(html, @"vid=(?<value>[\w|\d]+)");
                    if (match.Success)
                    {
                        text = match.Groups["value"].Value;
                    }
                }
                if (!string.IsNullOrEmpty(text))
                {
                    string path = string.Format("http://pm.video.qq.com/get_video_real.php?vid={0}", text);
                    string xml = HttpBaseModel.GetText(path);
                    // Only the first url element is taken, even if the reply lists several.
                    match = Regex.Match(xml, @"<url>(?<value>[^<]+)");
                    if (match.Success) //ok
                    {
                        downloadurl = match.Groups["value"].Value;
                        GetContentLength(downloadurl);
                        GetList.Clear();
                        GetList.Insert(new UDataClass(Length, downloadurl, null));
                        GetList.Sort();
                        return true;
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                // Always runs, so the base connection is aborted even after a successful return.
                Abort();
            }
            return false;
        }

        public override string GetName()
        {
            Match match = HttpBaseModel.GetTitle(MUri.AbsoluteUri, @"_(?<title>[\w]+).html",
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
