namespace AnalysisBT
{
    using System.IO;

    public interface IBencodingType
    {
        /// <summary>
        /// Writes this value's bencoded bytes into the writer at its current position.
        /// </summary>
        void Encode(BinaryWriter writer);
    }
}
