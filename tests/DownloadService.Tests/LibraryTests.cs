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

            string secret = method.Encrypto("下载 video 42");

            Assert.NotEqual("下载 video 42", secret);
            Assert.Equal("下载 video 42", method.Decrypto(secret));
            Assert.Equal("not base64 !", method.Decrypto("not base64 !"));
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
            using (StreamReader reader = new StreamReader(model.GetResponseStream(4, 0)))
                Assert.Equal("456789", reader.ReadToEnd());
            model.GetResponseStream(0, 5).Close();
            Assert.Equal(10L, new FileInfo(path).Length);
            File.Delete(path);
        }
    }
}
