/*
 * Downloads the page text, decodes a Base64 sta attribute into XML and turns each jsurlstr element
 * into a numbered entry of GetList; after sorting, the entry at SelectClearList becomes
 * downloadurl and its content length is fetched.
 */
using System;
using System.Text;

namespace DownloadService
{
    public class TianlongModel : HttpBaseModel
    {

        public TianlongModel(String downloadurl)
            : base(downloadurl, true)
        {

        }
        public override bool Initialization()
        {
            try
            {
                string response = HttpBaseModel.GetText(URL);

                // The lazy group stops at the first closing quote, so only the first sta value is
                // taken; a '$' before that quote makes the match fail.
                System.Text.RegularExpressions.Match sta_match = System.Text.RegularExpressions.Regex.Match(response, @"sta=""([^$]*?)""");
                if (sta_match.Success)
                {
                    var rtn = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(sta_match.Groups["1"].Value));
                    var res = System.Web.HttpUtility.UrlDecode(sta_match.Groups["2"].Value, System.Text.Encoding.UTF8);
              
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.XmlResolver = null;
                    // Wrapping in a root element lets several top-level fragments parse as one
                    // document; the null resolver leaves external references unresolved.
                    xmlDoc.LoadXml("<root>" + rtn + res + "</root>");
                    System.Xml.XmlNodeList nodeList = xmlDoc.GetElementsByTagName("jsurlstr");
                    GetList.Clear();
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        GetList.Insert(new UDataClass(i, nodeList[i].InnerText, null));
                    }
                    GetList.Sort();
                    if (GetList.Count > 0)
                    {
                        downloadurl = GetList[SelectClearList].Url;

                        GetContentLength(downloadurl);
                        return true;
                    }



                }
            }
            catch (Exception) { }
            finally
            {
                // Runs on every exit, including the successful return, while any exception above
                // leads to false.
                this.Abort();

            }
            return false;


        }
    }
}
