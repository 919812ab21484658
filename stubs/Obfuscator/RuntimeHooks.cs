// Stand-in for the obfuscator's runtime: the halves of the two runtime helpers that held the
// methods their constructors call. They do nothing.
namespace RuntimeHandles
{
    internal partial class MetadataTokenResolver
    {
        static void vZc7pwWYNqfe42PPUDS(object instance)
        {
        }
    }
}

namespace RuntimeSupport
{
    internal partial class ModuleInitializer
    {
        static void mgrrI0W40MrRmck2NHY(object instance)
        {
        }
    }
}
