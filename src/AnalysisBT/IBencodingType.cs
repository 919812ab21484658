/*
 * Common contract for values that write their own bencoded form to a BinaryWriter.
 */
using System.IO;

namespace AnalysisBT
{
	public interface IBencodingType
	{
		void Encode(BinaryWriter writer);
	}
}
