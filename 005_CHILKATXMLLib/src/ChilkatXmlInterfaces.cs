/*
 * Declares the managed view of a COM XML component so that .NET code can call it through runtime
 * callable wrappers. IChilkatXml carries the node operations and _IChilkatXmlEvents describes the
 * outgoing progress callback. ChilkatXml joins them so that one reference exposes both the methods
 * and a ParsePercentDone event. Strings cross as BSTRs, ChilkatXml arguments and results cross as
 * COM interface pointers, and object values cross as VARIANTs. No method has a managed body: the
 * runtime forwards each call to the native object, so the declaration order and DispIds must match
 * the component's type library.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CHILKATXMLLib
{
	/// <summary>
	/// No InterfaceType attribute is given, so the runtime treats this interface as dual and binds
	/// early-bound calls by vtable slot in declaration order. Inserting, removing or reordering
	/// members shifts every later slot and routes calls to the wrong native method. DispIds matter
	/// only to late-bound IDispatch callers.
	/// </summary>
	[ComImport]
	[Guid("2A401274-F2E0-462F-8DFC-50F8D8675718")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface IChilkatXml
	{
		/// <summary>
		/// InternalCall marks the method as having no IL body, so the wrapper supplies the call.
		/// The marshaler converts the returned BSTR to a managed string and frees the native
		/// buffer.
		/// </summary>
		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetChildContent([In][MarshalAs(UnmanagedType.BStr)] string Tag);
		/// <summary>
		/// The int result is passed back unconverted from the native call, with no bool mapping, so
		/// callers must interpret the number themselves. The same holds for the other int-returning
		/// members.
		/// </summary>
		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int LoadXml([In][MarshalAs(UnmanagedType.BStr)] string xmlData);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		int LoadXmlFile([In][MarshalAs(UnmanagedType.BStr)] string fileName);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		int SaveXml([In][MarshalAs(UnmanagedType.BStr)] string fileName);
		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetXml();
		[DispId(14)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AppendToContent([In][MarshalAs(UnmanagedType.BStr)] string str);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(15)]
		void AddAttribute([In][MarshalAs(UnmanagedType.BStr)] string name, [In][MarshalAs(UnmanagedType.BStr)] string value);
		[DispId(16)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveAttribute([In][MarshalAs(UnmanagedType.BStr)] string name);
		[DispId(17)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveAllAttributes();
		[DispId(18)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetAttributeName([In] int index);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(19)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetAttributeValue([In] int index);
		[DispId(20)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetAttrValue([In][MarshalAs(UnmanagedType.BStr)] string name);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(21)]
		int HasAttrWithValue([In][MarshalAs(UnmanagedType.BStr)] string name, [In][MarshalAs(UnmanagedType.BStr)] string value);
		[DispId(22)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SwapNode([In][MarshalAs(UnmanagedType.Interface)] ChilkatXml node);
		[DispId(23)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SwapTree([In][MarshalAs(UnmanagedType.Interface)] ChilkatXml tree);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(24)]
		void AddChildTree([In][MarshalAs(UnmanagedType.Interface)] ChilkatXml tree);
		/// <summary>
		/// Each node result comes back wrapped in a runtime callable wrapper, and a null native
		/// pointer becomes a null reference, so callers need to check before use.
		/// </summary>
		[DispId(25)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml GetChild([In] int index);
		[DispId(26)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml ExtractChildByIndex([In] int index);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(27)]
		ChilkatXml ExtractChildByName([In][MarshalAs(UnmanagedType.BStr)] string Tag, [In][MarshalAs(UnmanagedType.BStr)] string attrName, [In][MarshalAs(UnmanagedType.BStr)] string attrValue);
		[DispId(28)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int NumChildrenHavingTag([In][MarshalAs(UnmanagedType.BStr)] string Tag);
		[DispId(29)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml GetNthChildWithTag([In][MarshalAs(UnmanagedType.BStr)] string Tag, [In] int n);
		[DispId(30)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml NewChild([In][MarshalAs(UnmanagedType.BStr)] string Tag, [In][MarshalAs(UnmanagedType.BStr)] string Content);
		[DispId(31)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml FindOrAddNewChild([In][MarshalAs(UnmanagedType.BStr)] string Tag);
		/// <summary>
		/// The after argument is another ChilkatXml passed as an interface pointer, and a null
		/// reference marshals as a null pointer. The three search methods that follow take it the
		/// same way.
		/// </summary>
		[DispId(32)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml SearchForTag([In][MarshalAs(UnmanagedType.Interface)] ChilkatXml after, [In][MarshalAs(UnmanagedType.BStr)] string Tag);
		[DispId(33)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml SearchForContent([In][MarshalAs(UnmanagedType.Interface)] ChilkatXml after, [In][MarshalAs(UnmanagedType.BStr)] string Tag, [In][MarshalAs(UnmanagedType.BStr)] string contentPattern);
		[DispId(34)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml SearchAllForContent([In][MarshalAs(UnmanagedType.Interface)] ChilkatXml after, [In][MarshalAs(UnmanagedType.BStr)] string contentPattern);
		[DispId(35)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml SearchForAttribute([In][MarshalAs(UnmanagedType.Interface)] ChilkatXml after, [In][MarshalAs(UnmanagedType.BStr)] string Tag, [In][MarshalAs(UnmanagedType.BStr)] string attr, [In][MarshalAs(UnmanagedType.BStr)] string valuePattern);
		[DispId(36)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml GetParent();
		[DispId(38)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Clear();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(39)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml FirstChild();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(40)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml LastChild();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(41)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml NextSibling();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(42)]
		ChilkatXml PreviousSibling();
		[DispId(44)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml GetChildWithTag([In][MarshalAs(UnmanagedType.BStr)] string Tag);
		[DispId(47)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		ChilkatXml GetRoot();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(48)]
		int SaveLastError([In][MarshalAs(UnmanagedType.BStr)] string fileName);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(49)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml FindNextRecord([In][MarshalAs(UnmanagedType.BStr)] string Tag, [In][MarshalAs(UnmanagedType.BStr)] string contentPattern);
		/// <summary>
		/// The url goes to the native object as a BSTR, and the calling thread waits until the
		/// native method returns.
		/// </summary>
		[DispId(50)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml HttpGet([In][MarshalAs(UnmanagedType.BStr)] string url);
		[DispId(51)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CompressSubtree();
		[DispId(52)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CompressNode();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(53)]
		int DecompressSubtree();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(54)]
		int DecompressNode();
		[DispId(55)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void EncryptNode([In][MarshalAs(UnmanagedType.BStr)] string password);
		[DispId(56)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int DecryptNode([In][MarshalAs(UnmanagedType.BStr)] string password);
		/// <summary>
		/// Returns only an int and creates no ChilkatXml wrapper. GetParent2 through
		/// PreviousSibling2 also return ints, while GetRoot2 returns nothing.
		/// </summary>
		[DispId(64)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetChild2([In] int index);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(65)]
		int FindChild2([In][MarshalAs(UnmanagedType.BStr)] string Tag);
		[DispId(66)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveFromTree();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(67)]
		int GetParent2();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(68)]
		int FirstChild2();
		[DispId(69)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int LastChild2();
		[DispId(70)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int NextSibling2();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(71)]
		int PreviousSibling2();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(72)]
		void GetRoot2();
		/// <summary>
		/// UnmanagedType.Struct on an object parameter marshals it as a VARIANT, so a byte array
		/// becomes a SAFEARRAY of bytes and a string becomes a BSTR variant. BEncodeContent,
		/// SetBinaryContent and LoadXmlV take their object the same way.
		/// </summary>
		[DispId(73)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void QEncodeContent([In][MarshalAs(UnmanagedType.BStr)] string charset, [In][MarshalAs(UnmanagedType.Struct)] object Content);
		[DispId(74)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void BEncodeContent([In][MarshalAs(UnmanagedType.BStr)] string charset, [In][MarshalAs(UnmanagedType.Struct)] object Content);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(75)]
		void UpdateAttribute([In][MarshalAs(UnmanagedType.BStr)] string name, [In][MarshalAs(UnmanagedType.BStr)] string value);
		/// <summary>
		/// The VARIANT result is converted back to a managed object, so callers must cast it to
		/// whatever type the native side placed in it, such as a byte array for a SAFEARRAY of
		/// bytes.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(76)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object DecodeContent();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(77)]
		void SetBinaryContent([In] int zipFlag, [In] int encryptFlag, [In][MarshalAs(UnmanagedType.BStr)] string password, [In][MarshalAs(UnmanagedType.Struct)] object Content);
		[DispId(78)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object GetBinaryContent([In] int unzipFlag, [In] int decryptFlag, [In][MarshalAs(UnmanagedType.BStr)] string password);
		[DispId(79)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml FindChild([In][MarshalAs(UnmanagedType.BStr)] string Tag);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(80)]
		void NewChild2([In][MarshalAs(UnmanagedType.BStr)] string Tag, [In][MarshalAs(UnmanagedType.BStr)] string Content);
		/// <summary>
		/// ascending is an int rather than a bool, so any numeric value passes through unchanged.
		/// The other Sort members take their flag the same way.
		/// </summary>
		[DispId(81)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SortByTag([In] int ascending);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(82)]
		void SortByContent([In] int ascending);
		[DispId(83)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SortByAttribute([In][MarshalAs(UnmanagedType.BStr)] string attrName, [In] int ascending);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(84)]
		void SortRecordsByContent([In][MarshalAs(UnmanagedType.BStr)] string sortTag, [In] int ascending);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(85)]
		void SortRecordsByAttribute([In][MarshalAs(UnmanagedType.BStr)] string sortTag, [In][MarshalAs(UnmanagedType.BStr)] string attrName, [In] int ascending);
		/// <summary>
		/// Takes the document as a VARIANT rather than a BSTR, so a byte array or a string can be
		/// passed as object.
		/// </summary>
		[DispId(86)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int LoadXmlV([In][MarshalAs(UnmanagedType.Struct)] object xmlData);
		[DispId(87)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void UpdateChildContent([In][MarshalAs(UnmanagedType.BStr)] string Tag, [In][MarshalAs(UnmanagedType.BStr)] string value);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(88)]
		int ContentMatches([In][MarshalAs(UnmanagedType.BStr)] string pattern, [In] int caseSensitive);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(89)]
		int ChildContentMatches([In][MarshalAs(UnmanagedType.BStr)] string Tag, [In][MarshalAs(UnmanagedType.BStr)] string pattern, [In] int caseSensitive);
		[DispId(90)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveChild([In][MarshalAs(UnmanagedType.BStr)] string Tag);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(91)]
		int HasChildWithTag([In][MarshalAs(UnmanagedType.BStr)] string Tag);
		[DispId(92)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChilkatXml HttpPost([In][MarshalAs(UnmanagedType.BStr)] string url);
	}

	/// <summary>
	/// Declared as a pure dispinterface, so the component reaches ParsePercentDone by DispId
	/// through IDispatch::Invoke rather than by vtable slot. That DispId must stay 1.
	/// </summary>
	[ComImport]
	[Guid("AB8A032C-31A4-4708-A753-8158D5B5C0B9")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _IChilkatXmlEvents
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ParsePercentDone([In] int percentDone);
	}

	/// <summary>
	/// Shares IChilkatXml's GUID and names a coclass, which lets C# code write new ChilkatXml() to
	/// create the COM object. The result exposes the IChilkatXml methods and the ParsePercentDone
	/// event through one reference.
	/// </summary>
	[ComImport]
	[Guid("2A401274-F2E0-462F-8DFC-50F8D8675718")]
	[CoClass(typeof(ChilkatXmlClass))]
	public interface ChilkatXml : IChilkatXml, _IChilkatXmlEvents_Event
	{
	}

	/// <summary>
	/// Turns the COM source interface into a .NET event. Adding a handler lets the named event
	/// provider connect a sink to the component's connection point, and removing a handler detaches
	/// it.
	/// </summary>
	[ComEventInterface(typeof(_IChilkatXmlEvents), typeof(_IChilkatXmlEvents_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IChilkatXmlEvents_Event
	{
		/// <summary>
		/// Handlers receive the int the component passes to the dispinterface's ParsePercentDone,
		/// so the delegate's signature must keep matching that method.
		/// </summary>
		event _IChilkatXmlEvents_ParsePercentDoneEventHandler ParsePercentDone;
	}
}
