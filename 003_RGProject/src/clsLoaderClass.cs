/*
 * Wraps a creatable COM class with a single member, IsRunning, whose bool result is fetched from
 * the server on every call without caching.
 */
namespace RGProject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("EE8105CD-B824-43D6-9753-776221EE3981"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class clsLoaderClass : _clsLoader, clsLoader
    {
        [DispId(0x60020001), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool IsRunning();
    }
}
