/*
 * Wraps a long as a bencoded integer. Decode skips the leading marker character, collects
 * characters up to 'e' and parses them, so "i42e" yields 42 and "i-3e" yields -3; Encode writes
 * 'i', the decimal digits and 'e'. Comparison, equality and hashing all go through Value.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace AnalysisBT
{
	public class BencodedInteger : IBencodingType, IComparable<long>, IEquatable<long>, IEquatable<BencodedInteger>, IComparable<BencodedInteger>
	{
		private long storedValue;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BencodedInteger()
		{
			this.Value = default(long);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BencodedInteger(long value)
		{
			this.Value = value;
		}

		public long Value
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.storedValue; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.storedValue = value; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(BencodedInteger other)
		{
			// Unlike Equals, a null argument here throws instead of returning a result.
			if (other == null)
				throw new ArgumentNullException();
			if(this.Value < other.Value) return -1;
			if(this.Value > other.Value) return 1;
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(long other)
		{
			if (this.Value < other)
				return -1;
			if (this.Value > other)
				return 1;
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BencodedInteger Decode(BinaryReader inputStream)
		{
			// Consumes one character, the 'i' marker, without checking what it is.
			inputStream.Read();
			string digits = "";
			char c;
			while ((c = inputStream.ReadChar()) != 'e')
				digits += c;
			
			BencodedInteger ret = new BencodedInteger();
			
			// Empty or non-numeric digits make long.Parse throw; the terminating 'e' was already
			// consumed by the loop.
			ret.Value = long.Parse(digits);
			return ret;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Encode(BinaryWriter writer)
		{
			writer.Write('i');
			writer.Write(this.Value.ToString().ToCharArray());
			writer.Write('e');
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Equals(BencodedInteger other)
		{
			if (other == null)
				return false;
			return Equals(other.Value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Equals(long other)
		{
			return this.Value == other;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Equals(object obj)
		{
			// Any object that is not a BencodedInteger becomes null here and so compares unequal.
			var iBint = obj as BencodedInteger;
			return Equals(iBint);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
	}
}
