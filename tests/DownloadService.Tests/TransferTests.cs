/*
 * Exercises the HTTP and raw-socket base models against files under /media on the shared server.
 * Each test checks Initialization, the reported name and length, and how that model reads the
 * second argument of GetResponseStream.
 */
using Xunit;

namespace DownloadService.Tests
{
    public class TransferTests
    {
        [Fact]
        public void HttpBaseModelResumesFromAnOffset()
        {
            byte[] file = StandIn.Bytes("clip.mp4");
            HttpBaseModel model = new HttpBaseModel("http://127.0.0.1/media/clip.mp4");

            Assert.True(model.Initialization());
            Assert.Equal("clip.mp4", model.GetName());
            Assert.Equal(file.Length, model.Length);
            Assert.Equal(file.Length, model.GetList[0].Length);
            // For HttpBaseModel a second argument of 0 reads from offset 1000 to the end, so
            // 199000 of clip.mp4's 200000 bytes are expected.
            Assert.Equal(StandIn.Bytes("clip.mp4", 1000, file.Length - 1), StandIn.ReadAll(model.GetResponseStream(1000, 0)));
            model.Abort();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RawSocketModelsReadARange(bool xunLei)
        {
            byte[] file = StandIn.Bytes("show.flv");
            string url = "http://127.0.0.1/media/show.flv";
            BratatraBaseModel model = xunLei ? new XunLeiModel(url) : new BratatraBaseModel(url);

            Assert.True(model.Initialization());
            // These models drop the extension and give "show", while HttpBaseModel above keeps
            // "clip.mp4".
            Assert.Equal("show", model.GetName());
            Assert.Equal(file.Length, model.Length);
            Assert.Equal(1, model.GetList.Count);
            // Here the second argument is an inclusive last offset: 500 to 4999 is 4500 bytes.
            Assert.Equal(StandIn.Bytes("show.flv", 500, 4999), StandIn.ReadAll(model.GetResponseStream(500, 4999)));
            model.Abort();
        }

        [Fact]
        public void WebPlayer9ModelStartsAtTheOffsetAndReadsToPlusOneBytes()
        {
            byte[] file = StandIn.Bytes("clip.mp4");
            WebPlayer9Model model = new WebPlayer9Model("http://127.0.0.1/media/clip.mp4?start={0}");

            Assert.True(model.Initialization());
            Assert.Equal(file.Length, model.Length);
            // WebPlayer9Model returns the second argument plus one bytes. From 700 with 2047 that
            // is 2048 bytes, offsets 700 through 2747; the plain address below gives 100 bytes for
            // 0 and 99.
            Assert.Equal(StandIn.Bytes("clip.mp4", 700, 700 + 2047), StandIn.ReadAll(model.GetResponseStream(700, 2047)));
            model.Abort();
            WebPlayer9Model plain = new WebPlayer9Model("http://127.0.0.1/media/clip.mp4");
            Assert.True(plain.Initialization());
            Assert.Equal(StandIn.Bytes("clip.mp4", 0, 99), StandIn.ReadAll(plain.GetResponseStream(0, 99)));
            plain.Abort();
        }

        [Fact]
        public void UnknownFileOrDeadPortFailsInitialization()
        {
            // Called only so the server is running, leaving the missing file and the port with no
            // listener as the causes of failure.
            StandIn.Bytes("clip.mp4");
            int port = StandIn.FreePort();

            Assert.False(new HttpBaseModel("http://127.0.0.1/media/missing.mp4").Initialization());
            Assert.False(new BratatraBaseModel("http://127.0.0.1:" + port + "/media/clip.mp4").Initialization());
        }
    }
}
