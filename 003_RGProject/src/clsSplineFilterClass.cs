/*
 * Wraps a creatable COM class that takes two VARIANT values through Use or a FarEdgeLibrary XML
 * object through UseXML. It converts a single double with InputToOutput or OutputToInput and
 * returns an XML object under a given name through AsXML. All work runs in the COM server.
 */
namespace RGProject
{
    using FarEdgeLibrary;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("DDB2A22A-970D-4992-A19E-8801F4A85AA5"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class clsSplineFilterClass : _clsSplineFilter, clsSplineFilter
    {
        /// <summary>
        /// Inputs and Outputs cross as VARIANTs, so the server checks their shape and the compiler
        /// does not.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020002)]
        public virtual extern void Use([In, MarshalAs(UnmanagedType.Struct)] object Inputs, [In, MarshalAs(UnmanagedType.Struct)] object Outputs);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020003)]
        public virtual extern void UseXML([In, MarshalAs(UnmanagedType.Interface)] XML XML);
        [DispId(0x60020005), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern double InputToOutput([In] double InputValue);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020006)]
        public virtual extern double OutputToInput([In] double OutputValue);
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020007)]
        public virtual extern XML AsXML([In, MarshalAs(UnmanagedType.BStr)] string Name);
    }
}
