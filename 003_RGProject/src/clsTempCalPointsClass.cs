/*
 * Wraps a creatable COM class with an indexed AppliedValues property and a bulk Assign that takes
 * two VARIANTs. Clone returns another clsTempCalPoints interface, and AsXML returns an XML form.
 */
namespace RGProject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("B9B2618B-F8C5-4991-B76C-0C7D439210A4"), ClassInterface(ClassInterfaceType.None)]
    public class clsTempCalPointsClass : _clsTempCalPoints, clsTempCalPoints
    {
        /// <summary>
        /// The getter and setter share DispId 0x68030000 and are marked SpecialName, so together
        /// they form one indexed COM property; get_AppliedValues(2) reads the slot that
        /// set_AppliedValues(2, v) writes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030000)]
        public virtual extern double get_AppliedValues([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030000), SpecialName]
        public virtual extern void set_AppliedValues([In] int Index, [In] double p1);
        [DispId(0x60020003), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Assign([In, MarshalAs(UnmanagedType.Struct)] object SetValues, [In, MarshalAs(UnmanagedType.Struct)] object AppliedValues);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x60020004), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern clsTempCalPoints Clone();
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020005)]
        public virtual extern FarEdgeLibrary.XML AsXML([In, MarshalAs(UnmanagedType.BStr)] string Name);
    }
}
