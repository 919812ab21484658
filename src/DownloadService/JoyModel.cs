/*
 * Turns a video page URL into a direct media download. Initialization scrapes three tokens from
 * the page, queries an XML service with them and the page's vid, builds candidate entries, sorts
 * them and picks one into downloadurl. GetResponseStream reads that field, so Initialization must
 * succeed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;

namespace DownloadService
{
    public class JoyModel : HttpBaseModel
    {
        public JoyModel(string durl)
            : base(durl, true)
        {
        }

        public override bool Initialization()
        {
            try
            {
                string html = GetText(URL);
                // Lazy groups capture the text after the strmedia.xml, rcode and uss2 markers, as
                // groups 1, 2 and 3.
                System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(html, "'strmedia.xml'(.*?)'rcode'(.*?)'uss2'(.*?)'rurl'");

                if (m.Success)
                {
                    // Groups 2, 1 and 3 fill rcode, uss and rcode2 in that order. id is the vid
                    // from the URL, or empty if the URL has none.
                    var xml = string.Format("http://music.woool.net/bbsplx/flvx2.asp?rcode={0}&uss={1}&rcode2={2}&id={3}",
                        m.Groups[2].Value, m.Groups[1].Value, m.Groups[3].Value, Regex.Match(URL, "vid-(.*?).html").Groups[1].Value);

                    var xmldocument = new XmlDocument();
                    // With a null resolver, Load does not fetch external DTDs or entities.
                    xmldocument.XmlResolver = null;

                    xmldocument.Load(xml);

                    var batNodes = xmldocument.GetElementsByTagName("BAT");


                    GetList.Clear();
                    foreach (XmlNode bat in batNodes)
                    {
                        var bName = bat.InnerText;
                        // Every FLV in the document is paired with each BAT, so 2 BAT and 3 FLV
                        // nodes give 6 entries, each URL being the BAT text plus the FLV text.
                        var flvNodes = xmldocument.GetElementsByTagName("FLV");

                        foreach (XmlNode flv in flvNodes)
                        {
                            // A missing LEN or JD attribute throws here, which makes
                            // Initialization return false.
                            var udata = new UDataClass(Convert.ToInt64(flv.Attributes["LEN"].Value), bName + flv.InnerText, null);

                            udata.Remark = flv.Attributes["JD"].Value;
                            this.GetList.Insert(udata);
                        }
                    }

                    if (GetList.Count > 0)
                    {
                        GetList.Sort();
                        downloadurl = GetList[SelectClearList].Url;
                        GetContentLength(downloadurl);

                        return true;
                    }
                }
            }
            catch (Exception)
            { }
            finally
            {
                // Runs on success and failure alike.
                Abort();
            }

            return false;
        }

        public override Stream GetResponseStream(long from, long to)
        {
            Request = WebRequest.Create(downloadurl) as HttpWebRequest;

            // A from of 0 requests the whole resource. Otherwise the range starts at from, with 0
            // passed as its end.
            if (from > 0)
                HttpBaseModel.AddRange(Request, from, 0);

            Response = (HttpWebResponse)Request.GetResponse();
            return Response.GetResponseStream();
        }

        public override string GetName()
        {
            Match m = System.Text.RegularExpressions.Regex.Match(this.URL, "vid-(.*?).html");

            var vid = "";

            if (m.Success)
                vid = m.Groups[1].Value;

            Match title = HttpBaseModel.GetTitle(MUri.AbsoluteUri, "Title\">(.*?)</h3>", Encoding.UTF8, null);

            if (title == null || !title.Success)
                return base.GetName();

            // If the URL has no "vid-" part, vid stays empty and the name ends with a bare dot.
            return title.Groups[1].Value + "." + vid;
        }
    }
}
