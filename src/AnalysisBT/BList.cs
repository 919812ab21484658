using System.Collections.Generic;
using System.IO;

namespace AnalysisBT
{
    /// <summary>
    /// Bencoded list: values of any bencoded type, kept in order.
    /// </summary>
    public class BList : List<IBencodingType>, IBencodingType
    {
        /// <summary>Decodes a BList.</summary>
        /// <param name="inputStream">The BinaryReader with the byte stream to decode.</param>
        /// <returns>A decoded BList.</returns>
        public static BList Decode(BinaryReader inputStream)
        {
            var list = new BList();

            inputStream.Read(); // Skip the indicating character 'l'.

            // Decode until ending indicating charater 'e' is found
            while (inputStream.PeekChar() != 'e')
            {
                list.Add(BencodingUtils.DecodeNext(inputStream));
            }

            inputStream.Read(); // Skip the ending character.

            return list;
        }

        /// <summary>Encodes this BList and writes the encoded value to a BinaryWriter.</summary>
        /// <param name="writer">The BinaryWriter that will recieve the encoded value.</param>
        public void Encode(BinaryWriter writer)
        {
            writer.Write('l');

            foreach (var item in this)
            {
                item.Encode(writer);
            }

            writer.Write('e');
        }
    }
}
