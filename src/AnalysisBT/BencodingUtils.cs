using System.IO;

namespace AnalysisBT
{
	public static class BencodingUtils
	{
		/// <summary>
		/// Peeks the next character and decodes the value that starts there: 'd' a dictionary,
		/// 'l' a list, 'i' an integer, a digit a string.
		/// </summary>
		public static IBencodingType DecodeNext(BinaryReader inputStream)
		{
			char next = (char)inputStream.PeekChar();
			switch (next)
			{
				case 'd':
					return BDict.Decode(inputStream);
				case 'l':
					return BList.Decode(inputStream);
				case 'i':
					return BencodedInteger.Decode(inputStream);
				default:
					if (char.IsDigit(next))
						return BString.Decode(inputStream);
					throw new InvalidDataException("Unexpected bencoded type marker: " + next);
			}
		}
	}
}
