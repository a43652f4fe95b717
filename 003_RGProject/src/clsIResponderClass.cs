/*
 * Binds to a COM class whose four members pass their message or question text to the server as a
 * BSTR. Notify also passes a VBA message-box style and a seconds limit. The two Obtain methods
 * return a bool answer produced by the server.
 */
namespace RGProject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using VBA;

    /// <summary>
    /// The class has no FCanCreate type-library flag; its CLSID still comes from the Guid
    /// attribute.
    /// </summary>
    [ComImport, Guid("A69044D4-D7C6-4209-8549-FA371C6D0BFE"), ClassInterface(ClassInterfaceType.None)]
    public class clsIResponderClass : _clsIResponder, clsIResponder
    {
        /// <summary>
        /// The DispIds in this class start at 0x60020001, so no member here binds to 0x60020000.
        /// </summary>
        [DispId(0x60020001), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Notify([In, MarshalAs(UnmanagedType.BStr)] string Message, [In] VbMsgBoxStyle Buttons, [In] int MaximumDisplayedSeconds);
        [DispId(0x60020002), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void NotifyProgress([In, MarshalAs(UnmanagedType.BStr)] string Message);
        /// <summary>
        /// UnattendedAnswer and DoNotShowAgain are sent together with the question, and the
        /// returned bool comes back from the server.
        /// </summary>
        [DispId(0x60020003), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool ObtainResponseYesNo([In, MarshalAs(UnmanagedType.BStr)] string Question, [In] bool UnattendedAnswer, [In] bool DoNotShowAgain, [In] int MaximumDisplayedSeconds);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020004)]
        public virtual extern bool ObtainResponseOKCancel([In, MarshalAs(UnmanagedType.BStr)] string Question, [In] bool UnattendedAnswer, [In] bool DoNotShowAgain, [In] int MaximumDisplayedSeconds);
    }
}
