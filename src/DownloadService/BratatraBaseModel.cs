/*
 * Wraps one HTTP resource for downloading. The constructor stores its address, and Initialization
 * requests it to read Content-Length. It stores one entry of that size in GetList, keeps the
 * response URI as the address for later requests, and then closes the connection through Abort.
 * GetResponseStream opens a fresh, optionally ranged request on that stored address, and Request
 * and Response stay set until Abort clears them.
 */
using DownloadService.WebDownload;
using System; 
using System.IO; 
using System.Collections.Generic; 
using System.Linq; 
namespace DownloadService 
{ 
public class BratatraBaseModel : IDownloadModel 
{ 
	protected  BratatraWebRequest Request; 
	protected  BratatraWebResponse Response; 
	protected   string downloadurl;
	private int selectIndex;
	/// <summary>
	/// With a null argument only GetList is created, so URL, MUri and downloadurl remain null.
	/// </summary>
	public BratatraBaseModel(string downloadurl=null) 
	{ 
		GetList = new PlayList(); 
		if (downloadurl == null)
		{
			return;
		}
		URL = downloadurl; 
		this.downloadurl = downloadurl;
		MUri = new Uri(downloadurl); } 
	 public virtual bool Initialization()
	{
		try
		{
			GetContentLength(URL);
			GetList.Clear();
			GetList.Insert(new UDataClass(Length, downloadurl, null));
			GetList.Sort();
			if (this.Response.ResponseUri != null)
			{
				// Later GetResponseStream calls use this final address rather than the one given
				// to the constructor.
				this.downloadurl = this.Response.ResponseUri.ToString();
			}
			return true;
		}
		catch (Exception)
		{
			return false;
		}
		finally
		{
			// Runs after success or failure, closing the response that was opened only to read the
			// length.
			this.Abort();
		}
	}
	 public virtual void GetContentLength(string nurl) 
	 { 
			Request = BratatraWebRequest.Create(nurl); 
			this.Request.ReadWriteTimeout = 1000;
			this.Response = this.Request.GetResponse(); 	 
			// Convert.ToInt64 reads the header as a plain number: a missing header gives 0.
			this.Length = Convert.ToInt64(this.Response.Header["Content-Length"]);
	 } 
	 public  long Length
	 {get;protected set;}
	 public virtual Stream GetResponseStream(long from, long to)
	 {
		 this.Request = BratatraWebRequest.Create(this.downloadurl); 
		 this.Request.ReadWriteTimeout = 1000;
		 // A start of 0 adds no Range header, so the whole resource is requested and to has no
		 // effect.
		 if (from > 0)
		 { 
			 this.Request.AddRange(from, to);
		 }
		 this.Response = this.Request.GetResponse(); 
		 return  this.Response.GetResponseStream();
	 }
	 public virtual void Abort()
	 {
		 if (Request != null)
		 { 
			 this.Request = null;
		 }
		 if (this.Response!=null)
		 {
			 this.Response.Close();
			this.Response=null;
		 }
	 }
	 public Uri MUri
	{get;protected set;}
	public  PlayList GetList
	{get;private set;}
	 public  int SelectClearList
	{
		get 
		{
			// Keeps the stored index inside the list: with 3 entries, 5 gives 2 and -1 gives 0,
			// while an empty list turns a positive index into -1.
			if (selectIndex <= 0) return 0;
			if (selectIndex >= GetList.Count) return GetList.Count - 1;
			return selectIndex; 
		}
		set
		{ selectIndex = value; }
	}
	  public virtual  Downloadmode Dmode
	  {
		  get { return Downloadmode.Local; }
	  }
	 public bool Issubtitle { get; set; } 
	 public Action<long> OnSpeed { get; set; }
	 public string SeverName
	{ get; protected set; }
	 public virtual string GetName()
	 {
		 string[] parts = this.URL.Split('|');
		 // For "a/b/song.mp3|x", the text before the bar is cut after its last slash to
		 // "song.mp3", which Newname turns into "song".
		 string fileName = parts[0].Substring(parts[0].LastIndexOf("/") + 1);
		 return Newname(fileName);
	 }
	 public static string Newname(string name)
	 {
		 int index = name.LastIndexOf(".");
		 // A dot at position 0 does not count as an extension, so ".cfg" is returned whole.
		 index = index > 0 ? index : name.Length;
		 return name.Substring(0, index);
	 }
	 public virtual void Kill()
	 {}
	 public  string URL
	{get;protected set;}
	
} 
} 
