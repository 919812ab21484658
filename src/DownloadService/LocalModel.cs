/*
 * Wraps a local file path as an IDownloadModel whose Dmode is Local, so code that reads downloads
 * can read a file through the same interface. The constructor stores the path and parses it into a
 * Uri. Initialization then opens the file to record its length and fill the play list with one
 * entry for it. GetResponseStream opens a new stream on each call. Abort and Kill do nothing.
 */
using System;
using System.IO;
namespace DownloadService {
public class LocalModel : IDownloadModel {
private  Uri uri;
private  long length;
private  PlayList playList;
private  int selectedIndex;
private  string serverName;
private  bool isSubtitle;
private  Action<  long  >onSpeed;
private  string urlValue;
  public  bool Issubtitle {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get{
return isSubtitle;}
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    set{isSubtitle=value;}
}
  public  Downloadmode Dmode {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get{
return Downloadmode.Local;}
}
  public  Uri MUri {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get{
return uri;}
}
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public  LocalModel(string url) {
playList=new PlayList();
// A value of -1 means nothing is selected yet, and the SelectClearList getter maps it to 0.
selectedIndex= -1;
serverName=Obfuscator.Methods.GetString(1634);
URL=url;
// Uri throws for a string it cannot parse, such as a relative path, so the constructor fails for
// such input.
uri=new Uri(url);
}
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public  bool Initialization() {
try{
// OpenOrCreate creates an empty file when the path is missing, so Initialization still returns
// true with length 0; any exception returns false instead.
FileStream stream=new FileStream(URL,FileMode.OpenOrCreate);
this.length=stream.Length;
GetList.Clear();
// The list is cleared and then given a single UDataClass built from the recorded length and the
// path.
GetList.Insert(new UDataClass(length,URL,null));
GetList.Sort();
stream.Close();
}catch(Exception){return false;}
return true;}
  public  long Length {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get{
return length;}
}
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public  Stream GetResponseStream(long from,long to) {
Stream stream=new FileStream(URL,FileMode.OpenOrCreate);
// A fresh FileStream starts at 0, so seeking from Current lands exactly at from; to is not used,
// and the caller owns and must close the stream.
stream.Seek(from,SeekOrigin.Current);
return stream;}
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public  void Abort() {}
  public  PlayList GetList {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get{
return playList;}
}
  public  int SelectClearList {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get{if(selectedIndex<0){return 0;}if(selectedIndex>=playList.Count){return playList.Count-1;}return selectedIndex;}
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    set{selectedIndex=value;}
}
  public  Action<  long  >OnSpeed {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get{
return onSpeed;}
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    set{onSpeed=value;}
}
  public  string SeverName {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get{
return serverName;}
}
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public  string GetName() { return URL.Substring(URL.LastIndexOf(Obfuscator.Methods.GetString(1642))+1); }
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public  void Kill() {}
  public string URL {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    get{
return urlValue;}
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected set{urlValue=value;}
}
}

}
