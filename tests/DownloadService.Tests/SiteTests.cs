/*
 * Checks each site model end to end. Build picks a model from a name in the test data, and the
 * theory runs it through Initialization, Length, GetName and a full read. The two facts cover page
 * text split across reads, and inputs that must make Initialization return false.
 */
using System.IO;
using System.Text;
using Xunit;

namespace DownloadService.Tests
{
    public class SiteTests
    {
        /// <summary>
        /// Maps the test data's model name to a constructor. "vod" selects XunLaiYunModel in
        /// xunleiyun mode; any name not listed, "gvod" included, falls to the default and gets gvod
        /// mode.
        /// </summary>
        static IDownloadModel Build(string model, string address)
        {
            switch (model)
            {
                case "IqiyiModel": return new IqiyiModel(address);
                case "QQModel": return new QQModel(address);
                case "SohuModel": return new SohuModel(address);
                case "Hunantv": return new Hunantv(address);
                case "PPSModel": return new PPSModel(address);
                case "WasuModel": return new WasuModel(address);
                case "YoukuModel": return new YoukuModel(address);
                case "JoyModel": return new JoyModel(address);
                case "TianlongModel": return new TianlongModel(address);
                case "LeTVDownloadModel": return new LeTVDownloadModel(address);
                case "vod": return new XunLaiYunModel(address, Downloadmode.xunleiyun);
                default: return new XunLaiYunModel(address, Downloadmode.gvod);
            }
        }

        [Theory]
        [InlineData("IqiyiModel", "http://www.iqiyi.com/v_1.html", "clip.mp4", "clip")]
        [InlineData("QQModel", "http://v.qq.com/cover/1.html", "clip.mp4", "clip")]
        [InlineData("SohuModel", "http://my.tv.sohu.com/u/vw/1", "clip.mp4", "clip")]
        [InlineData("Hunantv", "http://www.hunantv.com/v/1/2/f/2.html", "show.flv", "show")]
        [InlineData("PPSModel", "http://v.pps.tv/play_1.html", "clip.mp4", "play_1.html")]
        [InlineData("WasuModel", "http://www.wasu.cn/Play/show/id/2", "show.flv", "show")]
        [InlineData("YoukuModel", "http://v.youku.com/v_show/id_2.html", "show.flv", "id_2.html")]
        [InlineData("JoyModel", "http://www.joy.cn/vid-1.html", "clip.mp4", "clip.1")]
        [InlineData("TianlongModel", "http://www.tianlong.example/play/1.html", "clip.mp4", "1.html")]
        [InlineData("LeTVDownloadModel", "http://www.letv.com/ptv/vplay/2.html", "show.flv", "show")]
        [InlineData("vod", "http://files.example/movies/clip.mp4", "clip.mp4", "clip.mp4")]
        [InlineData("gvod", "gvod://xl/URL=1url=clip.mp4", "clip.mp4", "URL=1url=clip.mp4")]
        public void SiteModelResolvesAPageToTheFile(string model, string address, string file, string name)
        {
            // Reading the expected bytes also forces StandIn's lazy folder, so the shared server
            // is running before the model sends its first request.
            byte[] bytes = StandIn.Bytes(file);
            IDownloadModel download = Build(model, address);

            Assert.True(download.Initialization());
            Assert.Equal(bytes.Length, download.Length);
            Assert.Equal(name, download.GetName());
            // The second argument is Length - 1. For clip.mp4's 200000 bytes that asks for offsets
            // 0 through 199999, so the whole read must equal the file.
            Assert.Equal(bytes, StandIn.ReadAll(download.GetResponseStream(0, download.Length - 1)));
            download.Abort();
            // Only XunLaiYunModel cases check a subtitle. The file at GetList[0].Subtitle is read
            // after Abort, so it must still exist then and hold exactly SubtitleText.
            if (download is XunLaiYunModel)
                Assert.Equal(StandIn.SubtitleText, File.ReadAllText(download.GetList[0].Subtitle));
        }

        [Fact]
        public void PageTextKeepsCharactersSplitAcrossReads()
        {
            // Each '下' takes three bytes in UTF-8, so the title is 3000 bytes, and a read boundary
            // can fall inside a character that GetText must still decode whole.
            string title = new string('下', 1000);
            string page = "<title>" + title + "_全集_爱奇艺</title>";
            // Content-Length counts UTF-8 bytes, not characters; page.Length here would be about
            // 2000 bytes short.
            string reply = "HTTP/1.1 200 OK\r\nContent-Length: " + Encoding.UTF8.GetByteCount(page) + "\r\n\r\n" + page;
            // Two copies are queued, one for GetText and one for the IqiyiModel below, and the
            // listener stops after the second connection.
            string address = StandIn.Replies(reply, reply);

            Assert.Equal(page, HttpBaseModel.GetText(address, Encoding.UTF8));
            // The expected name is the title text alone, with the suffix after it in the title
            // element dropped.
            Assert.Equal(title, new IqiyiModel(address).GetName());
        }

        [Fact]
        public void PagesWithoutWhatTheModelNeedsFailInitialization()
        {
            // Called only to start the shared server before the models below make requests.
            StandIn.Bytes("clip.mp4");
            string page = "<script>var info = {\"tvId\":1};</script>";
            string address = StandIn.Replies("HTTP/1.1 200 OK\r\nContent-Length: " + page.Length + "\r\n\r\n" + page);

            Assert.False(new IqiyiModel(address).Initialization());
            Assert.False(new LeTVDownloadModel("http://www.iqiyi.com/v_1.html").Initialization());
            Assert.False(new XunLaiYunModel("gvod://xl/url=clip.mp4", Downloadmode.gvod).Initialization());
            Assert.False(new WasuModel("http://www.wasu.cn/Play/list/1").Initialization());
            Assert.False(new PPSModel("ftp://v.pps.tv/play_1.html").Initialization());
            Assert.False(new PPSModel("http://v.pps.tv/play_9.html").Initialization());
        }
    }
}
