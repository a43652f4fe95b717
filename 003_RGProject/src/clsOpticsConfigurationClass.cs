/*
 * Wraps a creatable COM class that takes an int through Use and reports ints back through
 * GetOpticsValue and LEDCount. It also returns a per-index bool through LEDExists. All four calls
 * run in the COM server.
 */
namespace RGProject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("17F8497E-77D6-49F8-943D-B3A5C5F33F6A"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class clsOpticsConfigurationClass : _clsOpticsConfiguration, clsOpticsConfiguration
    {
        [DispId(0x60020000), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Use([In] int OpticsValue);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020001)]
        public virtual extern int GetOpticsValue();
        /// <summary>
        /// No bounds check is made on the managed side; Index goes straight to the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020002)]
        public virtual extern bool LEDExists([In] int Index);
        [DispId(0x60020003), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int LEDCount();
    }
}
