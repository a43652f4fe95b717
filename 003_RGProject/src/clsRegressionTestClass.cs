/*
 * Binds to a COM class that reports on controls named by a string. GetControlInfo returns a
 * Scripting Dictionary, while the next four getters take a control name as a BSTR and return an
 * int, a string, a bool or a grid cell string. DumpControls takes nothing and returns nothing, so
 * its effect shows only inside the server.
 */
namespace RGProject
{
    using Scripting;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("5DE767A7-6799-4137-BA18-2B8399D67FF5"), ClassInterface(ClassInterfaceType.None)]
    public class clsRegressionTestClass : _clsRegressionTest, clsRegressionTest
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x60020000), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern Dictionary GetControlInfo();
        [DispId(0x60020001), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetControlHWnd([In, MarshalAs(UnmanagedType.BStr)] string Control);
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x60020002), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern string GetControlText([In, MarshalAs(UnmanagedType.BStr)] string Control);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020003)]
        public virtual extern bool GetControlVisibility([In, MarshalAs(UnmanagedType.BStr)] string Control);
        /// <summary>
        /// Row and Col reach the server unchecked, so their base and bounds are set there.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020004)]
        public virtual extern string GetGridValue([In, MarshalAs(UnmanagedType.BStr)] string Control, [In] int Row, [In] int Col);
        [DispId(0x60020005), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void DumpControls();
    }
}
