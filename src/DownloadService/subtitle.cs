/*
 * Downloads a text file from a URL once and keeps it in a local folder, returning its path.
 * GetSubtitle names the file from SymmetricMethod.UserMd5 of the URL. A repeat call with the same
 * URL therefore returns the stored file without a request. SubtitlePath creates the folder when it
 * is missing.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace DownloadService
{
    public class subtitle
    {
        private static string subtitleDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "";
        public static string SubtitlePath
        {
            get
            {
                if (!Directory.Exists(subtitleDirectory)) Directory.CreateDirectory(subtitleDirectory);
                return subtitleDirectory;
            }
        }
        public static string GetSubtitle(string url, Encoding _Encoding)
        {
            // Going through SubtitlePath makes sure the folder exists before the file is checked
            // or written.
            string path = Path.Combine(SubtitlePath, SymmetricMethod.UserMd5(url) + ".txt");
            if (File.Exists(path)) return path;
            HttpWebRequest myReq = null; ;
            HttpWebResponse myResp = null;
            Stream respStreamFile = null;
            StreamReader streamReader = null;
            try
            {
                myReq = WebRequest.Create(url) as HttpWebRequest;
                myReq.Proxy = null;
                // Timeout is in milliseconds, so the response must begin within one second.
                myReq.Timeout = 1000;
                myResp = myReq.GetResponse() as HttpWebResponse;
                respStreamFile = myResp.GetResponseStream();
                streamReader = new StreamReader(respStreamFile, _Encoding);
                // The response is decoded with the caller's encoding but always written as UTF-16
                // through Encoding.Unicode.
                using (StreamWriter stream = new StreamWriter(new FileStream(path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite), Encoding.Unicode))
                {
                    stream.Write(streamReader.ReadToEnd());
                }
                return path;
            }
            // A file cut short by a failed read or write is removed, so it is not cached.
            catch (Exception) { File.Delete(path); }
            finally
            {
                // The reader, stream and response are closed in reverse order of opening, and the
                // request is aborted, on success and failure alike.
                if (streamReader != null) streamReader.Close();
                if (respStreamFile != null) respStreamFile.Close();
                if (myResp != null) myResp.Close();
                if (myReq != null) myReq.Abort();
            }
            // Null on any failure.
            return null;
        }
    }
}
