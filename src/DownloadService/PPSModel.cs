/*
 * Turns a share-page address into a direct file URL with a chain of requests: the share-link page,
 * then a view page named from IDs parsed out of that reply, then a search of that page for the
 * file link, whose size is fetched. Abort runs after every attempt.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace DownloadService
{
	public class PPSModel : HttpBaseModel
	{
		public PPSModel(string downloadurl, bool t = true) : base(downloadurl, t)
		{
		}

		public override bool Initialization()
		{
			// Group 1 takes the host and group 2 the path up to any query; both feed the
			// share-link request.
			Match match = Regex.Match(URL, "http://([\\w|\\.|-]+)/([^\\?]+)");
			if (!match.Success)
			{
				return false;
			}
			GetList.Clear();
			GetList.Insert(new UDataClass(1L, "讀取網址失敗!", null));
			GetList.Insert(new UDataClass(2L, "網址格式不正確!", null));
			GetList.Sort();
			try
			{
				string text = GetText(string.Format("http://{0}/share/link?{1}", match.Groups["1"].Value, match.Groups["2"].Value), Encoding.UTF8);
				// Group 1 is an optional numeric prefix before an underscore, and group 2 is the
				// text up to the fixed host; together they name the view page.
				match = Regex.Match(text, "f=(?:(\\d+)_)?(.+)http://wdl.pps.tv/g/(?:((\\d+)[^/]*)/)?.+");
				if (!match.Success)
				{
					// A reply without that pattern is kept as the address and its size is read,
					// but false is still returned.
					downloadurl = text;
					GetContentLength(downloadurl);
					return false;
				}
				text = GetText(string.Format("http://wdl.pps.tv/v4/{0}_{1}.view", match.Groups["1"].Value, match.Groups["2"].Value), Encoding.UTF8);
				if (string.IsNullOrEmpty(text))
				{
					return false;
				}
				Match match2 = Regex.Match(text, "http://dl.pps.tv/get_file[^&]+&path=[^\"]+");
				if (!match2.Success)
				{
					return false;
				}
				downloadurl = match2.Groups["0"].Value;
				GetContentLength(downloadurl);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
			finally
			{
				// Runs on every return path, including the exception path.
				Abort();
			}
		}
	}
}
