/*
 * Decodes bencoded bytes with BDict, BList, BString and BencodedInteger, checks the decoded
 * values, and encodes them back through BinaryWriter to compare the bytes.
 */
using System;
using System.IO;
using System.Text;
using AnalysisBT;
using Xunit;

namespace DownloadService.Tests
{
    public class BencodingTests
    {
        static BinaryReader Reader(byte[] bytes)
        {
            return new BinaryReader(new MemoryStream(bytes));
        }

        /// <summary>
        /// Disposing the writer flushes it before ToArray, which still works on the closed
        /// MemoryStream.
        /// </summary>
        static byte[] Encoded(IBencodingType value)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
                value.Encode(writer);
            return stream.ToArray();
        }

        [Fact]
        public void DictionaryOfEveryTypeDecodesAndEncodesBackToTheSameBytes()
        {
            // The keys are in the order info, list, name, size, and the final assertion requires
            // Encode to write them back in that order with the same bytes.
            byte[] input = Encoding.UTF8.GetBytes("d4:infod6:lengthi7ee4:listl4:spami42ed1:ki1eee4:name4:spam4:sizei-42ee");

            BDict dict = BDict.Decode(Reader(input));

            Assert.Equal(7L, ((BencodedInteger)((BDict)dict["info"])["length"]).Value);
            BList list = (BList)dict["list"];
            Assert.Equal("spam", ((BString)list[0]).Value);
            Assert.Equal(42L, ((BencodedInteger)list[1]).Value);
            Assert.Equal(1L, ((BencodedInteger)((BDict)list[2])["k"]).Value);
            Assert.Equal("spam", ((BString)dict["name"]).Value);
            Assert.Equal(-42L, ((BencodedInteger)dict["size"]).Value);
            Assert.Equal(input, Encoded(dict));
        }

        [Fact]
        public void NonAsciiStringCountsItsLengthInBytes()
        {
            // "下载" is two characters but six UTF-8 bytes, so the length prefix must be 6, not 2.
            byte[] encoded = Encoded(new BString("下载", Encoding.UTF8));

            Assert.Equal(Encoding.UTF8.GetBytes("6:下载"), encoded);
            Assert.Equal("下载", BString.Decode(Reader(encoded)).Value);
        }

        [Fact]
        public void IntegerWithNoDigitsFails()
        {
            // "iee" is an integer with no digits between i and e, and decoding it is expected to
            // throw FormatException.
            Assert.Throws<FormatException>(() => BDict.Decode(Reader(Encoding.UTF8.GetBytes("d1:kiee"))));
        }
    }
}
