// Stand-in for the video sites that the models in src/DownloadService talk to: the sites are gone
// and this machine has no internet. It plays each of them on port 80 of 127.0.0.1, telling them
// apart by the Host header, and computes every reply from a folder of media files (its catalog):
// each file is one video, in name order, its id its position from 1; a {stem}.srt beside a video
// is that video's subtitle. An unknown id, name or path answers 404.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace SiteStandIn
{
    public class SiteServer
    {
        /// <summary>The host names of the sites it plays; each maps to 127.0.0.1 in /etc/hosts.</summary>
        public static readonly string[] Hosts =
        {
            "www.iqiyi.com", "cache.video.qiyi.com", "v.qq.com", "pm.video.qq.com",
            "my.tv.sohu.com", "hot.vrs.sohu.com", "www.hunantv.com", "v.hunantv.com",
            "v.pps.tv", "wdl.pps.tv", "dl.pps.tv", "www.wasu.cn",
            "v.youku.com", "other.cdn-youku.com", "www.media-relay.example",
            "www.joy.cn", "music.woool.net", "www.tianlong.example", "www.letv.com",
            "api.vod.xunlei.com", "www.funshion.com",
        };

        readonly string folder;
        readonly HttpListener listener = new HttpListener();

        SiteServer(string folder)
        {
            this.folder = Path.GetFullPath(folder);
        }

        public static void Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: SiteStandIn <folder of media files>");
                Environment.Exit(2);
            }
            Start(args[0]);
            Console.WriteLine("Serving {0} on port 80 of 127.0.0.1 for: {1}", Path.GetFullPath(args[0]), string.Join(" ", Hosts));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Maps the host names, starts listening and returns at once.</summary>
        public static SiteServer Start(string folder)
        {
            MapHosts("/etc/hosts");
            // The listener's own reads run on the thread pool; a pool kept small while callers
            // block on their requests would hold a reply back past the models' one-second timeouts.
            ThreadPool.SetMinThreads(Math.Max(Environment.ProcessorCount, 32), Math.Max(Environment.ProcessorCount, 32));
            SiteServer server = new SiteServer(folder);
            server.listener.Prefixes.Add("http://127.0.0.1:80/");
            foreach (string host in Hosts)
                server.listener.Prefixes.Add("http://" + host + ":80/");
            server.listener.Start();
            new Thread(server.Listen) { IsBackground = true }.Start();
            return server;
        }

        /// <summary>Adds one line for the names that do not yet map to 127.0.0.1; rewrites nothing.</summary>
        static void MapHosts(string hostsFile)
        {
            HashSet<string> mapped = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadAllLines(hostsFile))
            {
                string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 1 && words[0] == "127.0.0.1")
                    mapped.UnionWith(words.Skip(1));
            }
            string[] missing = Hosts.Where(h => !mapped.Contains(h)).ToArray();
            if (missing.Length > 0)
                File.AppendAllText(hostsFile, "\n127.0.0.1 " + string.Join(" ", missing) + "\n");
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                // Each request on its own thread, so a client that hangs up early harms no other.
                new Thread(() => Handle(context)) { IsBackground = true }.Start();
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                Answer(context.Request, response);
            }
            catch (Exception)
            {
                // The client went away, or the request was malformed.
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        /// <summary>The videos, in name order: every file but the subtitles beside them.</summary>
        List<FileInfo> Videos()
        {
            FileInfo[] files = new DirectoryInfo(folder).GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal).ToArray();
            return files.Where(f => !(f.Extension == ".srt" && files.Any(o => o != f && Stem(o) == Stem(f)))).ToList();
        }

        static string Stem(FileInfo file)
        {
            return Path.GetFileNameWithoutExtension(file.Name);
        }

        FileInfo Video(string id)
        {
            List<FileInfo> videos = Videos();
            int n;
            return int.TryParse(id, out n) && n >= 1 && n <= videos.Count ? videos[n - 1] : null;
        }

        FileInfo Named(string name)
        {
            return name == null ? null : new DirectoryInfo(folder).GetFiles().FirstOrDefault(f => f.Name == name);
        }

        void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string host = request.Url.Host.ToLowerInvariant();
            string path = request.Url.AbsolutePath;
            string rawQuery = request.Url.Query.TrimStart('?');
            NameValueCollection query = HttpUtility.ParseQueryString(rawQuery);

            if (path.StartsWith("/media/"))
            {
                Serve(Named(Uri.UnescapeDataString(path.Substring(7))), query, request, response);
                return;
            }
            if (host == "dl.pps.tv" && path == "/get_file")
            {
                Serve(Named(query["path"]), query, request, response);
                return;
            }
            if (host == "www.media-relay.example" && path == "/show_img.php")
            {
                Serve(Named(query["f"]), query, request, response);
                return;
            }
            string text = Page(host, path, rawQuery, query);
            if (text == null)
            {
                response.StatusCode = 404;
                return;
            }
            byte[] body = Encoding.UTF8.GetBytes(text);
            response.ContentType = "text/html; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>The text a site answers at this address, or null for 404.</summary>
        string Page(string host, string path, string rawQuery, NameValueCollection query)
        {
            Match m;
            FileInfo video;
            switch (host)
            {
                case "www.iqiyi.com":
                    m = Regex.Match(path, @"^/v_(\d+)\.html$");
                    if (!m.Success || (video = Video(m.Groups[1].Value)) == null) return null;
                    return string.Format("<html><head><title>{0}_全集_爱奇艺</title></head>\n<script>var info = {{\"tvId\":{1},\"vid\":\"v{1}\"}};</script></html>\n", Stem(video), m.Groups[1].Value);
                case "cache.video.qiyi.com":
                    m = Regex.Match(path, @"^/jp/vi/(\d+)/v(\d+)/$");
                    if (!m.Success || m.Groups[1].Value != m.Groups[2].Value || (video = Video(m.Groups[1].Value)) == null) return null;
                    return string.Format("{0}({{\"tvid\":{1},\"mp4\":\"http://cache.video.qiyi.com/media/{2}\",\"size\":{3},\"vid\":\"v{1}\",\"title\":\"{4}\"}})", query["callback"], m.Groups[1].Value, video.Name, video.Length, Stem(video));
                case "v.qq.com":
                    m = Regex.Match(path, @"^/cover/(\d+)\.html$");
                    if (!m.Success || (video = Video(m.Groups[1].Value)) == null) return null;
                    return string.Format("<html><script>var vid=q{0};</script>\n<a href=\"/page/q{0}_{1}.html\">{1}</a></html>\n", m.Groups[1].Value, Stem(video));
                case "pm.video.qq.com":
                    m = Regex.Match(query["vid"] ?? "", @"^q(\d+)$");
                    if (path != "/get_video_real.php" || !m.Success || (video = Video(m.Groups[1].Value)) == null) return null;
                    return string.Format("<root><url>http://pm.video.qq.com/media/{0}</url></root>", video.Name);
                case "my.tv.sohu.com":
                    m = Regex.Match(path, @"^/u/vw/(\d+)$");
                    if (!m.Success || (video = Video(m.Groups[1].Value)) == null) return null;
                    return string.Format("<html><script>var vid=\"{0}\";</script>\n<a href=\"/u/vw/{0}/{1}\">{1}</a></html>\n", m.Groups[1].Value, Stem(video));
                case "hot.vrs.sohu.com":
                    if (path != "/vrs_flash.action" || (video = Video(query["vid"])) == null) return null;
                    return string.Format("{{\"data\":{{\"ip\":\"http://hot.vrs.sohu.com/media/{0}\",\"fiId\":\"{1}\"}}}}", video.Name, query["vid"]);
                case "www.hunantv.com":
                    m = Regex.Match(path, @"^/v/1/(\d+)/f/(\d+)\.html$");
                    if (!m.Success || (video = Video(m.Groups[1].Value)) == null) return null;
                    return string.Format("<html><script>document.title='{0}';</script>\n<a href=\"{1}\">play</a>\n<a href=\"/idx_{0}.htm\">{0}</a></html>\n", Stem(video), path);
                case "v.hunantv.com":
                    m = Regex.Match(path, @"^/play/too/(.+)\.html$");
                    if (!m.Success || (video = Video(query["mid"])) == null || Stem(video) != m.Groups[1].Value) return null;
                    return string.Format("var player = {{source:\"http://v.hunantv.com/media/{0}\"}};", video.Name);
                case "v.pps.tv":
                    m = Regex.Match(rawQuery, @"^play_(\d+)\.html$");
                    if (path != "/share/link" || !m.Success || (video = Video(m.Groups[1].Value)) == null) return null;
                    return string.Format("f={0}_{1}http://wdl.pps.tv/g/{0}/x", m.Groups[1].Value, Stem(video));
                case "wdl.pps.tv":
                    m = Regex.Match(path, @"^/v4/(\d+)_(.+)\.view$");
                    if (!m.Success || (video = Video(m.Groups[1].Value)) == null || Stem(video) != m.Groups[2].Value) return null;
                    return string.Format("{{\"file\":\"http://dl.pps.tv/get_file?id={0}&path={1}\"}}", m.Groups[1].Value, video.Name);
                case "www.wasu.cn":
                    m = Regex.Match(path, @"^/Play/show/id/(\d+)$");
                    if (!m.Success || (video = Video(m.Groups[1].Value)) == null) return null;
                    return string.Format("<video><title>Wasu-{0}</title><url>{1}</url></video>", Stem(video), Convert.ToBase64String(Encoding.UTF8.GetBytes("http://www.wasu.cn/media/" + video.Name)));
                case "v.youku.com":
                    m = Regex.Match(path, @"^/v_show/id_(\d+)\.html$");
                    if (!m.Success || (video = Video(m.Groups[1].Value)) == null) return null;
                    return "<html><a href=\"" + (video.Extension == ".flv" ? "http://other.cdn-youku.com/play/FileTools/index.php?f=" + video.Name : "") + "\">play</a></html>\n";
                case "www.joy.cn":
                    m = Regex.Match(path, @"^/vid-(\d+)\.html$");
                    if (!m.Success || (video = Video(m.Groups[1].Value)) == null) return null;
                    return string.Format("<html><script>play('strmedia.xml'u{0}'rcode'{0}'uss2'r{0}'rurl');</script>\n<h3 class=\"Title\">{1}</h3></html>\n", m.Groups[1].Value, Stem(video));
                case "music.woool.net":
                    if (path != "/bbsplx/flvx2.asp" || query["id"] != query["rcode"] || (video = Video(query["rcode"])) == null) return null;
                    return string.Format("<media><BAT>http://music.woool.net/media/</BAT><FLV LEN=\"{0}\" JD=\"1\">{1}</FLV></media>", video.Length, video.Name);
                case "www.tianlong.example":
                    m = Regex.Match(path, @"^/play/(\d+)\.html$");
                    if (!m.Success || (video = Video(m.Groups[1].Value)) == null) return null;
                    return string.Format("<html><script>var sta=\"{0}\";</script></html>\n", Convert.ToBase64String(Encoding.UTF8.GetBytes("<jsurlstr>http://www.tianlong.example/media/" + video.Name + "</jsurlstr>")));
                case "www.letv.com":
                    m = Regex.Match(path, @"^/(ptv/vplay/|list/|play/)(\d+)(\.html)?$");
                    if (!m.Success || (video = Video(m.Groups[2].Value)) == null || (m.Groups[3].Value == ".html") != (m.Groups[1].Value == "ptv/vplay/")) return null;
                    string id = m.Groups[2].Value;
                    if (m.Groups[1].Value == "list/")
                        return string.Format("nameArr=encode(\"http://www.letv.com/play/{0}\",{1});", id, video.Length);
                    if (m.Groups[1].Value == "play/")
                        return string.Format("{{\"url\":\"http://www.letv.com/media/{0}\"}}", video.Name);
                    return string.Format("<html><head><title>{0} - LeTV</title></head>\n<a href=\"vplay:list{1}\">play</a>\n<script>var list{1}=http://www.letv.com/list/{1};</script></html>\n", Stem(video), id);
                case "api.vod.xunlei.com":
                    if (path == "/common/decode_xlvod")
                    {
                        if ((video = Video(query["url"])) == null) return null;
                        return string.Format("{0}(\"URL=http://api.vod.xunlei.com/media/{1}&time=1\")", query["jsonp"], video.Name);
                    }
                    string address = query["url"];
                    if (path != "/req_get_method_vod" || address == null || (video = Named(address.Substring(address.LastIndexOf('/') + 1))) == null) return null;
                    string subtitle = Named(Stem(video) + ".srt") == null || video.Extension == ".srt" ? "" : string.Format("\"subtitle_url\":\"http://api.vod.xunlei.com/media/{0}.srt\",", Stem(video));
                    return string.Format("{{{0}\"definition\":1,\"playurl\":\"http://api.vod.xunlei.com/media/{1}\"}}", subtitle, video.Name);
            }
            return null;
        }

        /// <summary>
        /// Answers a file's bytes: a query start=N first skips N bytes, and a Range then counts from
        /// there (206 with Content-Range).
        /// </summary>
        static void Serve(FileInfo file, NameValueCollection query, HttpListenerRequest request, HttpListenerResponse response)
        {
            if (file == null)
            {
                response.StatusCode = 404;
                return;
            }
            long skip = Math.Min(LeadingNumber(query["start"]), file.Length);
            long total = file.Length - skip;
            long first = 0, last = total - 1;
            Match range = Regex.Match(request.Headers["Range"] ?? "", @"^\s*bytes\s*=\s*(\d+)-(\d*)\s*$");
            if (range.Success)
            {
                first = long.Parse(range.Groups[1].Value);
                if (range.Groups[2].Value.Length > 0)
                    last = Math.Min(last, long.Parse(range.Groups[2].Value));
                if (first > last)
                {
                    response.StatusCode = 416;
                    response.AddHeader("Content-Range", "bytes */" + total);
                    return;
                }
                response.StatusCode = 206;
                response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", first, last, total));
            }
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = last - first + 1;
            using (FileStream source = file.OpenRead())
            {
                source.Seek(skip + first, SeekOrigin.Begin);
                byte[] buffer = new byte[81920];
                long left = last - first + 1;
                int read;
                while (left > 0 && (read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    response.OutputStream.Write(buffer, 0, read);
                    left -= read;
                }
            }
        }

        /// <summary>The leading digits of a value; 0 when it has none.</summary>
        static long LeadingNumber(string value)
        {
            Match digits = Regex.Match(value ?? "", @"^\d+");
            return digits.Success ? long.Parse(digits.Value) : 0;
        }
    }
}
