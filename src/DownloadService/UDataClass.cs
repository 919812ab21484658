/*
 * Holds one download entry: length, URL and optional subtitle are fixed when it is built, while
 * the remark can be set later.
 */
using System.Web;
namespace DownloadService
{
  public class UDataClass
  {
    private long mLength;
    private string mUrl;
    private string mSubtitle;
    private string mRemark;
    public long Length
    {
      get
      {
        return mLength;
      }
    }
    public string Url
    {
      get
      {
        return mUrl;
      }
    }
    public string Subtitle
    {
      get
      {
        return mSubtitle;
      }
    }
    public string Remark
    {
      get
      {
        return mRemark;
      }
      set
      {
        mRemark = value;
      }
    }
    /// <summary>
    /// When subtitle is omitted, Subtitle stays null.
    /// </summary>
    public UDataClass(long Length, string Url, string subtitle = null)
    {
      mLength = Length;
      mUrl = Url;
      mSubtitle = subtitle;
    }
  }
}
