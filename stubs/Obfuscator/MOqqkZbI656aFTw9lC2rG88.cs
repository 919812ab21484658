// Stand-in for the obfuscator's runtime: the class that held FunshionModel's hidden strings. Each
// member answers a placeholder that names it, never the hidden text.
namespace DownloadService
{
    internal static class MOqqkZbI656aFTw9lC2rG88
    {
        internal static string IO7KrUbf4F5 { get { return Hidden(nameof(IO7KrUbf4F5)); } }
        internal static string LPy1mDe { get { return Hidden(nameof(LPy1mDe)); } }
        internal static string d8pVwCaSgJE { get { return Hidden(nameof(d8pVwCaSgJE)); } }
        internal static string vQqt8J4 { get { return Hidden(nameof(vQqt8J4)); } }
        internal static string Of9uQukFp { get { return Hidden(nameof(Of9uQukFp)); } }
        internal static string c5LS942trd { get { return Hidden(nameof(c5LS942trd)); } }
        internal static string osMxWmQP7A { get { return Hidden(nameof(osMxWmQP7A)); } }
        internal static string DWwHMwUtENNsml9GW { get { return Hidden(nameof(DWwHMwUtENNsml9GW)); } }
        internal static string tyPHfa7EUK { get { return Hidden(nameof(tyPHfa7EUK)); } }

        static string Hidden(string member)
        {
            return "hidden-string-" + member;
        }
    }
}
