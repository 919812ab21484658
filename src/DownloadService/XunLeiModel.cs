/*
 * Downloads the same way as BratatraBaseModel, except that GetResponseStream sends a fixed Referer
 * header and sets no read/write timeout, while the length probe and the other behaviour are
 * inherited unchanged.
 */
using DownloadService.WebDownload;
using System.IO; 
using System.Linq; 

namespace DownloadService 
{ 
	/// <summary> 
	/// 迅雷模式 
	/// </summary> 
	public class XunLeiModel : BratatraBaseModel 
	{ 
		public XunLeiModel(string url)
			: base(url) 
		{ 
		} 

		public override bool Initialization()
		{
			return base.Initialization(); 
		} 
		//读取数据流 
		public override Stream GetResponseStream(long from, long to)
		{ 
			this.Request = BratatraWebRequest.Create(downloadurl); 
			this.Request.Referer = "http://lixian.vip.xunlei.com";
			if (from > 0)
			{
				this.Request.AddRange(from, to);
			}
			this.Response = this.Request.GetResponse(); 
			return  this.Response.GetResponseStream(); 
		} 
	} 
}
