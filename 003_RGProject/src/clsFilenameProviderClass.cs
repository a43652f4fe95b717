/*
 * Wraps a creatable COM class with two late-bound members: Use sends a path string to the server,
 * and GetNewFilenameByExtension returns a BSTR for the given extension. The wrapper has no fields,
 * so any link between the two calls is kept inside the COM object.
 */
namespace RGProject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("8E4499C6-0DA3-4BD1-8FA1-4A4A2F467988"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class clsFilenameProviderClass : _clsFilenameProvider, clsFilenameProvider
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020000)]
        public virtual extern void Use([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x60020001), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern string GetNewFilenameByExtension([In, MarshalAs(UnmanagedType.BStr)] string Extension);
    }
}
