/*
 * Declares the managed COM interop surface for two unmanaged components, a cycle selection region
 * and an interval halver. Each one has a hidden dual interface and a creatable coclass. Every
 * method is extern with a runtime-provided body, so each call crosses into the COM object and none
 * of the logic runs in managed code. The coclass methods repeat the interface DispIds, so
 * late-bound and vtable calls reach the same member.
 */
namespace RGProject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The flags make the interface hidden, dual, nonextensible and dispatchable. Calls therefore
    /// go through the vtable, and DispIds are kept for late binding.
    /// </summary>
    [ComImport, Guid("6DF72EE8-E9DD-482B-A8EF-200D366A64FC"), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface _clsCycleSelectionRegion
    {
        /// <summary>
        /// For a ComImport interface the declaration order fixes the vtable slots, so reordering or
        /// inserting members would send calls to the wrong native methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x60080001)]
        void Use([In] double StartRange, [In] double EndRange, [In, MarshalAs(UnmanagedType.Struct)] object Tag);
        [DispId(0x60080002), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool WithinRange([In] double Value);
    }

    /// <summary>
    /// Uses the same hidden, dual, nonextensible flags as the region interface, so the same
    /// vtable-order and DispId rules apply.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("8F143448-688D-43B8-80C1-935292506C37")]
    public interface _clsIntervalHalver
    {
        /// <summary>
        /// These four members occupy vtable slots in this order; the bounds and step are plain
        /// input doubles.
        /// </summary>
        [DispId(0x60080005), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Start([In] double Bottom, [In] double Top, [In] double MinStep);
        [DispId(0x60080006), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool AtEnd();
        [DispId(0x60080007), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SelectTop();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x60080008)]
        void SelectBottom();
    }
}

namespace RGProject
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// FCanCreate marks the coclass as creatable. ClassInterfaceType.None exposes only the
    /// listed interfaces.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("48210A57-E11C-4E78-80CF-67191AC04C68")]
    public class clsCycleSelectionRegionClass : _clsCycleSelectionRegion, clsCycleSelectionRegion
    {
        /// <summary>
        /// An extern method with InternalCall and Runtime code type has no managed body, so the
        /// runtime forwards the call to the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x60080001)]
        public virtual extern void Use([In] double StartRange, [In] double EndRange, [In, MarshalAs(UnmanagedType.Struct)] object Tag);
        [DispId(0x60080002), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool WithinRange([In] double Value);
    }

    /// <summary>
    /// Constructing this class with new activates the COM object registered under this Guid.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), Guid("32B970DA-C5AC-4F37-AFEE-142A3AAAA803")]
    public class clsIntervalHalverClass : _clsIntervalHalver, clsIntervalHalver
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x60080005)]
        public virtual extern void Start([In] double Bottom, [In] double Top, [In] double MinStep);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x60080006)]
        public virtual extern bool AtEnd();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x60080007)]
        public virtual extern void SelectTop();
        [DispId(0x60080008), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SelectBottom();
    }
}
