/*
 * Builds the shared media folder on first use and starts SiteServer on it. It reads whole files or
 * inclusive byte ranges from that folder, finds a port with no listener, serves raw HTTP replies
 * one connection at a time, and drains streams. Nothing starts the server until the first Bytes
 * call, which is why tests call Bytes first.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SiteStandIn;

namespace DownloadService.Tests
{
    /// <summary>
    /// One stand-in site server for all the tests, started once on a folder of generated media:
    /// clip.mp4 (id 1), its subtitle clip.srt, and show.flv (id 2).
    /// </summary>
    static class StandIn
    {
        public const string SubtitleText = "1\n00:00:01,000 --> 00:00:02,000\nHello 你好\n";
        /// <summary>
        /// Runs at most once, on the first read of Value. The fixed seed 7 gives both files the
        /// same contents on every run, and the Guid keeps each run's folder separate.
        /// </summary>
        static readonly Lazy<string> folder = new Lazy<string>(() =>
        {
            string dir = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Random random = new Random(7);
            foreach (var (name, size) in new[] { ("clip.mp4", 200000), ("show.flv", 90000) })
            {
                byte[] bytes = new byte[size];
                random.NextBytes(bytes);
                File.WriteAllBytes(Path.Combine(dir, name), bytes);
            }
            // UTF8Encoding(false) writes no byte-order mark, so the file holds exactly the UTF-8
            // bytes of SubtitleText.
            File.WriteAllText(Path.Combine(dir, "clip.srt"), SubtitleText, new UTF8Encoding(false));
            SiteServer.Start(dir);
            return dir;
        });

        public static byte[] Bytes(string name)
        {
            return File.ReadAllBytes(Path.Combine(folder.Value, name));
        }

        public static byte[] Bytes(string name, long from, long to)
        {
            // Both ends are inclusive: from 500 and to 4999 give 4500 bytes starting at offset
            // 500.
            return Bytes(name).Skip((int)from).Take((int)(to - from + 1)).ToArray();
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port. The listener is stopped at once, leaving
            // a port with nothing listening on it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        /// <summary>
        /// Answers each raw HTTP reply on a connection of its own, in order, after reading the
        /// request's headers; returns the address to ask, on a free port.
        /// </summary>
        public static string Replies(params string[] replies)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                foreach (string reply in replies)
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        string request = "";
                        byte[] buffer = new byte[4096];
                        int read;
                        // Reads only until the blank line that ends the headers has arrived, which
                        // may take several reads; the request line and path are never checked, so
                        // any path gets the same reply.
                        while (!request.Contains("\r\n\r\n") && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                            request += Encoding.ASCII.GetString(buffer, 0, read);
                        byte[] bytes = Encoding.UTF8.GetBytes(reply);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                // Once every queued reply is sent the listener stops, so a later connection to
                // this port finds nothing listening.
                listener.Stop();
            }) { IsBackground = true }.Start();
            return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/" + Guid.NewGuid().ToString("N");
        }

        public static byte[] ReadAll(Stream stream)
        {
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                stream.Close();
                return copy.ToArray();
            }
        }
    }
}
