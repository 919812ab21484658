/*
 * Holds a bencoded byte string as a .NET string together with the Encoding used to turn it into
 * bytes. Decode reads the decimal length prefix up to the colon, then that many raw bytes, and
 * decodes them with the chosen Encoding (UTF-8 by default); Encode reverses this using the stored
 * Encoding. Equality and hashing go by Value alone, so the same text under different Encodings
 * counts as equal.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace AnalysisBT
{
	public class BString : IBencodingType, IComparable<BString>, IComparable<string>, IEquatable<BString>, IEquatable<string>
	{
		// ReSharper disable once MemberInitializerValueIgnored
		public string Value { get; set; } = "";

		public Encoding Encoding { get; set; }

		public BString()
			: this("", Encoding.UTF8)
		{
		}

		public BString(string str, Encoding encoding)
		{
			this.Value = str;
			this.Encoding = encoding;
		}

		public static BString Decode(BinaryReader inputStream)
		{
			return Decode(inputStream, Encoding.UTF8);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BString Decode(BinaryReader inputStream, Encoding encoding)
		{
			string lengthStr = "";
			char c;
			// Consumes characters until the colon, so for "4:spam" lengthStr becomes "4"; the
			// colon itself is consumed and not kept.
			while ((c = inputStream.ReadChar()) != ':')
				lengthStr += c;
			// The prefix counts bytes, not characters; int.Parse throws if it is empty or
			// non-numeric.
			int length = int.Parse(lengthStr);

			byte[] result = ReadBytesInChunks(inputStream, length);
			return new BString(encoding.GetString(result), encoding);
		}

		/// <summary>
		/// Reads in pieces of at most 81920 bytes and stops early at end of stream, so the array
		/// can be shorter than count; a count of zero yields an empty array.
		/// </summary>
		private static byte[] ReadBytesInChunks(BinaryReader reader, int count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException(nameof(count));
			using (var buffer = new MemoryStream())
			{
				int remaining = count;
				while (remaining > 0)
				{
					byte[] chunk = reader.ReadBytes(Math.Min(remaining, 81920));
					if (chunk.Length == 0)
						break;
					buffer.Write(chunk, 0, chunk.Length);
					remaining -= chunk.Length;
				}
				return buffer.ToArray();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void Encode(BinaryWriter writer)
		{
			// Writes the byte count in this Encoding, a colon, then the bytes, so "spam" becomes
			// "4:spam"; a null Value is written as "0:".
			byte[] result = Encoding.GetBytes(Value ?? "");
			writer.Write((result.Length + ":").ToCharArray());
			writer.Write(result);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(BString other)
		{
			if (this.Value == other?.Value)
				return 0;
			// Equal texts already returned 0, so differing texts are ordered by encoded byte
			// length, shorter first.
			var startLen = this.Encoding.GetByteCount(this.Value);
			var endLen = this.Encoding.GetByteCount(other?.Value);
			if (startLen < endLen)
				return -1;
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(string other)
		{
			if (this.Value == other)
				return 0;
			var startLen = this.Encoding.GetByteCount(this.Value);
			var endLen = this.Encoding.GetByteCount(other);
			return startLen < endLen ? -1 : 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Equals(BString other)
		{
			if (other == null)
				return false;
			if (this.Value == other.Value)
				return true;
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Equals(string other)
		{
			return Value == other;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Equals(object obj)
		{
			var bstring = obj as BString;
			return Equals(bstring);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
	}
}
