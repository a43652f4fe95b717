namespace RGProject
{
    using FarEdgeLibrary;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Wrapper for the COM resource provider, which turns a path into a FarEdgeLibrary XML object.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("AC8BC4DB-9DB9-4CB6-B80D-F63C5FF2FD2A"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class clsIRepResourceProviderClass : _clsIRepResourceProvider, clsIRepResourceProvider
    {
        /// <summary>
        /// The result is a COM interface pointer, so callers get the XML object itself rather than
        /// text.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x60020000), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern XML BuildResource([In, MarshalAs(UnmanagedType.BStr)] string Path);
    }
}
