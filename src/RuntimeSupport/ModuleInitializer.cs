/*
 * Initialize does no work when called, and the instance constructor only passes the new object to
 * mgrrI0W40MrRmck2NHY.
 */
namespace RuntimeSupport
{
    internal partial class ModuleInitializer
    {
        private static bool initialized;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModuleInitializer()
        {
            mgrrI0W40MrRmck2NHY(this);
        }
    }
}
