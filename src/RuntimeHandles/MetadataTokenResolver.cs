/*
 * Resolves metadata tokens into runtime type and field handles, all against one module handle kept
 * in a static field. The static constructor fills that field from the first module of the assembly
 * holding this class, going through small helpers that turn a type handle into a type, an assembly
 * into its modules, and a module into its handle. Because the runtime runs the static constructor
 * before any static member is used, both resolve methods see the handle already set.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;


namespace RuntimeHandles
{
    internal partial class MetadataTokenResolver
    {
        internal static ModuleHandle moduleHandle;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            return MetadataTokenResolver.moduleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle GetFieldHandle(int token)
        {
            return MetadataTokenResolver.moduleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MetadataTokenResolver()
        {
            vZc7pwWYNqfe42PPUDS(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static MetadataTokenResolver()
        {
            // The handle comes from index 0, the first module GetModules returns, so every token
            // given to GetTypeHandle or GetFieldHandle must belong to that module.
            MetadataTokenResolver.moduleHandle = MetadataTokenResolver.GetModuleHandle(((object[])MetadataTokenResolver.GetModules(MetadataTokenResolver.TypeFromHandle(typeof(MetadataTokenResolver).TypeHandle).Assembly))[0]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ReturnTrue()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ReturnFalse()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type TypeFromHandle(RuntimeTypeHandle i)
        {
            return Type.GetTypeFromHandle(i);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetModules(object i)
        {
            return ((Assembly)i).GetModules();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ModuleHandle GetModuleHandle(object i)
        {
            return ((Module)i).ModuleHandle;
        }
    }
}
