/*
 * Opens a TcpClient, writes the request text and parses the status line and headers, leaving the
 * connection positioned at the first body byte. The constructor follows 3xx replies that carry
 * Location while IsAutomaticallyjump is set. For each redirect it rewrites Host, PathAndQuery and
 * _EndPoint on the caller's request object, closes the old connection and sends again. The client,
 * stream and statusCode fields therefore describe the latest connection, which GetResponseStream
 * hands out and Close ends.
 */
using DownloadService.Bratatra.WebDownload;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DownloadService.WebDownload
{
    /// <summary>
    /// Sends a BratatraRequestHeader over a TcpClient and reads the status line and headers; the
    /// body is left on the connection for GetResponseStream.
    /// </summary>
    public class BratatraWebResponse
    {
        TcpClient client;
        Stream stream;
        int statusCode;

        public WebHeaderCollection Header { get; private set; }
        public Uri ResponseUri { get; private set; }

        public BratatraWebResponse(BratatraRequestHeader request)
        {
            Send(request);
            // A redirect is followed only when asked for; Location may be relative.
            while (request.IsAutomaticallyjump && statusCode >= 300 && statusCode < 400 && Header["Location"] != null)
            {
                BratatraWebRequest next = BratatraWebRequest.Create(new Uri(ResponseUri, Header["Location"]).AbsoluteUri);
                request.Host = next.Host;
                request.PathAndQuery = next.PathAndQuery;
                request._EndPoint = next._EndPoint;
                // Send overwrites client and stream, so the old connection is closed first or it
                // would be left open.
                Close();
                Send(request);
            }
        }

        void Send(BratatraRequestHeader request)
        {
            // The scheme is always http; this URI is the base for resolving a relative Location.
            ResponseUri = new Uri("http://" + request.Host + request.PathAndQuery);
            client = new TcpClient(request._EndPoint.AddressFamily);
            // A timeout of 0 or less leaves the TcpClient defaults in place.
            if (request.ReadWriteTimeout > 0)
            {
                client.ReceiveTimeout = request.ReadWriteTimeout;
                client.SendTimeout = request.ReadWriteTimeout;
            }
            client.Connect(request._EndPoint);
            stream = client.GetStream();
            byte[] text = Encoding.UTF8.GetBytes(request.ToString());
            stream.Write(text, 0, text.Length);

            string status = ReadLine();
            // For "HTTP/1.1 302 Found" this gives parts[1] = "302"; a code that is not a number
            // makes int.Parse throw FormatException.
            string[] parts = status.Split(' ');
            if (parts.Length < 2 || !parts[0].StartsWith("HTTP/"))
                throw new WebException("Bad status line: " + status);
            statusCode = int.Parse(parts[1]);
            Header = new WebHeaderCollection();
            string line;
            // ReadLine drops every CR, so the blank CRLF line that ends the headers comes back
            // empty and stops the loop.
            while ((line = ReadLine()).Length > 0)
            {
                int colon = line.IndexOf(':');
                // Lines without a name before the colon are skipped; a repeated name is added to
                // the existing entry rather than replacing it.
                if (colon > 0)
                    Header.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
            }
        }

        /// <summary>
        /// Reads one header line a byte at a time, so no byte of the body is taken from the stream.
        /// </summary>
        string ReadLine()
        {
            MemoryStream line = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) != '\n')
            {
                if (b < 0)
                    throw new WebException("The connection closed before the headers ended.");
                if (b != '\r')
                    line.WriteByte((byte)b);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }

        public Stream GetResponseStream()
        {
            // The request text sends Connection: close, so the body runs until the server closes;
            // no Content-Length or chunked decoding is applied here.
            return stream;
        }

        public void Close()
        {
            if (client != null)
                client.Close();
        }
    }
}
