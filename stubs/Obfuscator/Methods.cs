// Stand-in for the obfuscator's runtime: the string table it decoded at run time is not part of
// this project. Each lookup answers a placeholder that names the id asked for, never the hidden text.
namespace Obfuscator
{
    internal static class Methods
    {
        internal static string GetString(int id)
        {
            return "hidden-string-" + id;
        }
    }
}
