/*
 * Resolves a show page address into a downloadable media address. Initialization fetches the page
 * and parses it as XML. It then Base64-decodes the text of each url element and parses that text
 * again to get an address, collecting the addresses in GetList. After sorting, the first entry
 * becomes downloadurl and its length is requested. GetName reads the page title on its own. Abort
 * is called in every outcome, and any failure returns false rather than throwing.
 */
using System;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
namespace DownloadService
{
    public class WasuModel : HttpBaseModel
    {
        public WasuModel(string durl) : base(durl, true) { }
        /// http://www.wasu.cn/Play/show/id/4012724
        public override bool Initialization()
        {
            try
            {
                // The group takes the rest of the address, so the whole match is the page fetched.
                Match m = Regex.Match(URL, "http://www.wasu.cn/Play/show/id/(.*)");
                if (m.Success)
                {
                    // The declaration added below lets the page load only if it is well-formed
                    // XML; otherwise LoadXml throws and the method returns false.
                    string html = GetText(m.Groups[0].Value);
                    XmlDocument xml = new XmlDocument();
                    // With no resolver, external DTDs and entities named in the markup are not
                    // fetched during parsing.
                    xml.XmlResolver = null;
                    xml.LoadXml(string.Format("<?xml version='1.0' encoding='utf-8' ?>{0}", html));
                    XmlNodeList list = xml.GetElementsByTagName("url");
                    GetList.Clear();
                    for (int i = 0; i < list.Count; i++)
                    {
                        string url = list[i].InnerText;
                        // Each url text is Base64, decoded before wrapping so the second parse
                        // reads the address.
                        url = Encoding.Default.GetString(Convert.FromBase64String(url));
                        XmlDocument urlXml = new XmlDocument();
                        urlXml.XmlResolver = null;
                        urlXml.LoadXml(string.Format("<?xml version='1.0' encoding='utf-8' ?><url>{0}</url>", url));
                        XmlNodeList urlList = urlXml.GetElementsByTagName("url");
                        if (urlList.Count > 0) 
                        {
                            string durl = urlList[0].InnerText;
                            // The key is the element's position in the page, so skipped elements
                            // leave gaps in the numbering.
                            UDataClass uData = new UDataClass(i, durl);
                            uData.Remark = "nqNUuaC8lFYYjQG";
                            GetList.Insert(uData);
                        }
                    }
                    // An empty list after sorting means no address was found, and the method falls
                    // through to return false.
                    GetList.Sort();
                    if (GetList.Count > 0)
                    {
                        downloadurl = GetList[0].Url;
                        GetContentLength(downloadurl);
                        return true;
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                this.Abort();
            }
            return false;
        }
        public override string GetName()
        {
            Match m = HttpBaseModel.GetTitle(this.MUri.AbsoluteUri, "<title>(.*?)</title>", Encoding.UTF8, null);
            if (m != null && m.Success)
            {
                string title = m.Groups[1].Value;
                // Only the text after the last hyphen is kept, so "Show-Site-Title" gives "Title".
                // With no hyphen the index is -1, and the whole title is returned.
                int index = title.LastIndexOf("-");
                return title.Substring(index + 1);
            }
            return base.GetName();
        }
    }
}
