using System;
using System.Collections.Generic;
using System.IO;

namespace AnalysisBT
{
    /// <summary>
    /// Bencoded dictionary keyed by string; Add and the indexer reject null values, so a stored
    /// value is never null when reached through this type.
    /// </summary>
    public class BDict : Dictionary<string, IBencodingType>, IEquatable<BDict>, IEquatable<Dictionary<string, IBencodingType>>, IBencodingType
    {
        /// <summary>Adds the specified key and value to the dictionary.</summary>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="value">The value of the element to add. The value can be null.</param>
        /// <exception cref="ArgumentNullException"><paramref name="value" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentException">An element with the same key already exists in the <see cref="Dictionary{Char, Object}">Dictionary</see>.</exception>
        public new void Add(string key, IBencodingType value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            base.Add(key, value);
        }

        /// <summary>Decodes an BDictionary.</summary>
        /// <param name="inputStream">The BinaryReader with the byte stream to decode.</param>
        /// <returns>A decoded BDict.</returns>
        public static BDict Decode(BinaryReader inputStream)
        {
            var dict = new BDict();

            // Consumes the leading 'd' marker without checking it.
            inputStream.Read(); // Skip the indicating character.

            // Decode until ending indicating charater 'e' is found
            while (inputStream.PeekChar() != 'e')
            {
                // Each entry is a string key followed by one value of any bencoded type.
                var key = BString.Decode(inputStream);

                var value = BencodingUtils.DecodeNext(inputStream);

                // The indexer is used rather than Add, so a repeated key keeps its last value
                // instead of throwing; a null decoded value still throws here.
                dict[key.Value] = value;
            }

            inputStream.Read(); // Skip the ending character.

            return dict;
        }

        /// <summary>Encodes this BDictionary and writes the encoded value to a BinaryWriter.</summary>
        /// <param name="writer">The BinaryWriter that will recieve the encoded value.</param>
        public void Encode(BinaryWriter writer)
        {
            BString key;

            writer.Write('d');

            // Entries are written in the dictionary's enumeration order; keys are not sorted here.
            foreach (var item in this)
            {
                //Write the key as a BString
                key = new BString();

                key.Value = item.Key;
                key.Encode(writer);
                item.Value.Encode(writer);
            }

            writer.Write('e');
        }

        #region Compare

        public bool Equals(Dictionary<string, IBencodingType> other)
        {
            if (other == null) return false;

            // With equal counts and every key of this found in other, other cannot hold extra
            // keys.
            if (other.Count != this.Count)
                return false;

            foreach (var key in this.Keys)
            {
                if (!other.ContainsKey(key))
                    return false;

                // Value equality is decided by the other dictionary's value type.
                if (!other[key].Equals(this[key]))
                    return false;
            }

            return true;
        }

        public bool Equals(BDict obj)
        {
            return Equals(obj as Dictionary<string, IBencodingType>);
        }

        public override bool Equals(object obj)
        {
            // Anything that is not a BDict, including a plain Dictionary, compares unequal.
            return Equals(obj as BDict);
        }

        #endregion

        /// <summary>
        /// Hides the base indexer; code holding this as a Dictionary reference bypasses the null
        /// check.
        /// </summary>
        public new IBencodingType this[string index]
        {
            get
            {
                return base[index];
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                base[index] = value;
            }
        }
    }
}
