/*
 * Declares a creatable COM class whose members run inside the COM server rather than in managed
 * code. Callers pass values in through Add and read them back through four getters. Each getter
 * returns a VARIANT as a boxed object, and the caller must cast it.
 */
namespace RGProject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("765D5CE9-E54C-4012-9550-D4C587177EAB"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class clsDataTableHeadingsClass : _clsDataTableHeadings, clsDataTableHeadings
    {
        [DispId(0x60020000), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Add([In, MarshalAs(UnmanagedType.BStr)] string Heading, [In] double Width, [In] bool Visibility, [In, MarshalAs(UnmanagedType.BStr)] string Format);
        /// <summary>
        /// The element type of the returned VARIANT is chosen by the server, not by this signature,
        /// so a wrong cast fails only at run time.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(0x60020001), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object Headings();
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(0x60020002), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object Formats();
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(0x60020003), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object Widths();
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020004)]
        public virtual extern object Visibilities();
    }
}
