/*
 * Tests SymmetricMethod encryption and decryption, subtitle.GetSubtitle on a reply that ends early
 * followed by a complete one, and LocalModel's length, entries and offset reads over a ten-byte
 * temporary file.
 */
using System.IO;
using System.Text;
using DownloadService;
using Xunit;

namespace DownloadService.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void SymmetricMethodRoundTripsAndLeavesNonBase64Alone()
        {
            SymmetricMethod method = new SymmetricMethod();

            // The text mixes UTF-8 characters with ASCII, so the round trip covers multi-byte
            // characters.
            string secret = method.Encrypto("下载 video 42");

            Assert.NotEqual("下载 video 42", secret);
            Assert.Equal("下载 video 42", method.Decrypto(secret));
            Assert.Equal("not base64 !", method.Decrypto("not base64 !"));
        }

        [Fact]
        public void SubtitleCutOffMidwayIsNotCached()
        {
            // The first reply declares 100 body bytes but carries far fewer; the second declares
            // and carries the 5 bytes "Hello".
            string address = StandIn.Replies("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\n1\n00:00", "HTTP/1.1 200 OK\r\nContent-Length: 5\r\n\r\nHello");

            // The short first reply must give null, and the second call must fetch again and
            // return a file path rather than reuse the cut-off content.
            Assert.Null(subtitle.GetSubtitle(address, Encoding.UTF8));
            string path = subtitle.GetSubtitle(address, Encoding.UTF8);
            Assert.Equal("Hello", File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public void LocalModelReportsTheFileAndReadsFromAnOffset()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes("0123456789"));
            LocalModel model = new LocalModel(path);

            Assert.True(model.Initialization());
            Assert.Equal(10L, model.Length);
            Assert.Equal(1, model.GetList.Count);
            // Reading from offset 4 of "0123456789" gives the six bytes "456789", so an end of 0
            // here reads to the end of the file.
            using (StreamReader reader = new StreamReader(model.GetResponseStream(4, 0)))
                Assert.Equal("456789", reader.ReadToEnd());
            model.GetResponseStream(0, 5).Close();
            // Opening and closing a stream must leave the file at its full 10 bytes.
            Assert.Equal(10L, new FileInfo(path).Length);
            File.Delete(path);
        }
    }
}
