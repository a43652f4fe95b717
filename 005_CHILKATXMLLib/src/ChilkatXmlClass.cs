/*
 * Exposes a native COM XML object to managed code by forwarding every call to it. Creating the
 * class makes the runtime instantiate the registered COM coclass. Each method is an extern stub
 * whose call the runtime forwards to that object, converting strings to BSTRs, node arguments to
 * interface pointers and object arguments to VARIANTs. Methods that return a node hand back
 * further ChilkatXml wrappers, so walking the tree yields a chain of separate runtime-callable
 * wrappers over native nodes. The single event is wired to the object's connection point through
 * the listed source interface. The class declares no fields, so all state lives behind the COM
 * object.
 */
namespace CHILKATXMLLib {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The GUID is the CLSID the runtime uses to create the object, so it must match the
    /// registration. ClassInterfaceType.None means no class interface is generated, so late-bound
    /// and COM callers reach members through the implemented interfaces. The source-interface
    /// string is a double-null-terminated list that here names one event interface.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("CE2E4226-494A-4DB2-9B45-7C8586CC01A3")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComSourceInterfacesAttribute("CHILKATXMLLib._IChilkatXmlEvents\0\0")]
    public class ChilkatXmlClass : IChilkatXml, ChilkatXml, _IChilkatXmlEvents_Event {
        
        /// <summary>
        /// Each DispId is the dispatch identifier that late-bound callers use through IDispatch. It
        /// must equal the number in the type library, so renumbering a member would send late-bound
        /// calls to a different native method. The returned BSTR is copied into a managed string
        /// and then freed by the marshaler.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(8)]
        public virtual extern string GetChildContent([MarshalAs(UnmanagedType.BStr)] [In()] string Tag);

        /// <summary>
        /// [In] makes the string one-way: the BSTR built from xmlData is released after the call,
        /// and nothing the object does to it is copied back. The int result is passed through
        /// unconverted, so its meaning is defined by the native object.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(10)]
        public virtual extern int LoadXml([MarshalAs(UnmanagedType.BStr)] [In()] string xmlData);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public virtual extern int LoadXmlFile([MarshalAs(UnmanagedType.BStr)] [In()] string fileName);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(12)]
        public virtual extern int SaveXml([MarshalAs(UnmanagedType.BStr)] [In()] string fileName);

        /// <summary>
        /// A null BSTR coming back is turned into a null managed string rather than an empty one,
        /// so callers comparing the result should allow for both.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(13)]
        public virtual extern string GetXml();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(14)]
        public virtual extern void AppendToContent([MarshalAs(UnmanagedType.BStr)] [In()] string str);

        /// <summary>
        /// Each argument is converted to its own BSTR. A null managed string goes across as a null
        /// BSTR, not as an empty string.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(15)]
        public virtual extern void AddAttribute([MarshalAs(UnmanagedType.BStr)] [In()] string name, [MarshalAs(UnmanagedType.BStr)] [In()] string value);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(16)]
        public virtual extern void RemoveAttribute([MarshalAs(UnmanagedType.BStr)] [In()] string name);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(17)]
        public virtual extern void RemoveAllAttributes();

        /// <summary>
        /// The index is passed by value with no range check on the managed side, so out-of-range
        /// handling is entirely up to the native object; GetAttributeValue below takes its index
        /// the same way.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(18)]
        public virtual extern string GetAttributeName([In()] int index);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(19)]
        public virtual extern string GetAttributeValue([In()] int index);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(20)]
        public virtual extern string GetAttrValue([MarshalAs(UnmanagedType.BStr)] [In()] string name);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(21)]
        public virtual extern int HasAttrWithValue([MarshalAs(UnmanagedType.BStr)] [In()] string name, [MarshalAs(UnmanagedType.BStr)] [In()] string value);

        /// <summary>
        /// UnmanagedType.Interface passes the COM interface pointer behind the caller's wrapper, so
        /// the native side works on the very object that wrapper holds. SwapTree and AddChildTree
        /// marshal their argument the same way.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(22)]
        public virtual extern void SwapNode([MarshalAs(UnmanagedType.Interface)] [In()] ChilkatXml node);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(23)]
        public virtual extern void SwapTree([MarshalAs(UnmanagedType.Interface)] [In()] ChilkatXml tree);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(24)]
        public virtual extern void AddChildTree([MarshalAs(UnmanagedType.Interface)] [In()] ChilkatXml tree);

        /// <summary>
        /// The returned interface pointer is wrapped in a runtime-callable wrapper. If the native
        /// side returns a null pointer the caller receives null, so results should be checked
        /// before use. The native reference is released only when the wrapper is finalized or
        /// Marshal.ReleaseComObject is called on it.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(25)]
        public virtual extern ChilkatXml GetChild([In()] int index);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(26)]
        public virtual extern ChilkatXml ExtractChildByIndex([In()] int index);

        /// <summary>
        /// Three BSTRs are built per call. A null for any of them arrives natively as a null BSTR,
        /// which is distinct from passing an empty string.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(27)]
        public virtual extern ChilkatXml ExtractChildByName([MarshalAs(UnmanagedType.BStr)] [In()] string Tag, [MarshalAs(UnmanagedType.BStr)] [In()] string attrName, [MarshalAs(UnmanagedType.BStr)] [In()] string attrValue);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(28)]
        public virtual extern int NumChildrenHavingTag([MarshalAs(UnmanagedType.BStr)] [In()] string Tag);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(29)]
        public virtual extern ChilkatXml GetNthChildWithTag([MarshalAs(UnmanagedType.BStr)] [In()] string Tag, [In()] int n);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(30)]
        public virtual extern ChilkatXml NewChild([MarshalAs(UnmanagedType.BStr)] [In()] string Tag, [MarshalAs(UnmanagedType.BStr)] [In()] string Content);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(31)]
        public virtual extern ChilkatXml FindOrAddNewChild([MarshalAs(UnmanagedType.BStr)] [In()] string Tag);

        /// <summary>
        /// The leading after parameter, shared by all four Search methods, is marshaled like
        /// SwapNode's node. A null reference is sent as a null interface pointer.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(32)]
        public virtual extern ChilkatXml SearchForTag([MarshalAs(UnmanagedType.Interface)] [In()] ChilkatXml after, [MarshalAs(UnmanagedType.BStr)] [In()] string Tag);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(33)]
        public virtual extern ChilkatXml SearchForContent([MarshalAs(UnmanagedType.Interface)] [In()] ChilkatXml after, [MarshalAs(UnmanagedType.BStr)] [In()] string Tag, [MarshalAs(UnmanagedType.BStr)] [In()] string contentPattern);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(34)]
        public virtual extern ChilkatXml SearchAllForContent([MarshalAs(UnmanagedType.Interface)] [In()] ChilkatXml after, [MarshalAs(UnmanagedType.BStr)] [In()] string contentPattern);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(35)]
        public virtual extern ChilkatXml SearchForAttribute([MarshalAs(UnmanagedType.Interface)] [In()] ChilkatXml after, [MarshalAs(UnmanagedType.BStr)] [In()] string Tag, [MarshalAs(UnmanagedType.BStr)] [In()] string attr, [MarshalAs(UnmanagedType.BStr)] [In()] string valuePattern);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(36)]
        public virtual extern ChilkatXml GetParent();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(38)]
        public virtual extern void Clear();

        /// <summary>
        /// FirstChild, LastChild, NextSibling and PreviousSibling each return a fresh wrapper
        /// reference rather than changing this object, so the caller keeps the original node and
        /// must check each result for null.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(39)]
        public virtual extern ChilkatXml FirstChild();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(40)]
        public virtual extern ChilkatXml LastChild();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(41)]
        public virtual extern ChilkatXml NextSibling();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(42)]
        public virtual extern ChilkatXml PreviousSibling();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(44)]
        public virtual extern ChilkatXml GetChildWithTag([MarshalAs(UnmanagedType.BStr)] [In()] string Tag);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(47)]
        public virtual extern ChilkatXml GetRoot();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(48)]
        public virtual extern int SaveLastError([MarshalAs(UnmanagedType.BStr)] [In()] string fileName);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(49)]
        public virtual extern ChilkatXml FindNextRecord([MarshalAs(UnmanagedType.BStr)] [In()] string Tag, [MarshalAs(UnmanagedType.BStr)] [In()] string contentPattern);

        /// <summary>
        /// Only the URL string crosses the boundary. The resulting node comes back like any other
        /// interface return and may be null.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(50)]
        public virtual extern ChilkatXml HttpGet([MarshalAs(UnmanagedType.BStr)] [In()] string url);

        /// <summary>
        /// CompressSubtree and CompressNode return nothing, while DecompressSubtree, DecompressNode
        /// and DecryptNode return an int. Only those reverse operations give the caller a result to
        /// inspect.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(51)]
        public virtual extern void CompressSubtree();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(52)]
        public virtual extern void CompressNode();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(53)]
        public virtual extern int DecompressSubtree();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(54)]
        public virtual extern int DecompressNode();

        /// <summary>
        /// The password is marshaled as an ordinary BSTR, exactly as in DecryptNode,
        /// SetBinaryContent and GetBinaryContent.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(55)]
        public virtual extern void EncryptNode([MarshalAs(UnmanagedType.BStr)] [In()] string password);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(56)]
        public virtual extern int DecryptNode([MarshalAs(UnmanagedType.BStr)] [In()] string password);

        /// <summary>
        /// Unlike GetChild, the methods with the 2 suffix return an int instead of a node, so no
        /// new wrapper is created. GetRoot2 returns nothing at all, so its effect can only be
        /// observed through this object afterwards.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(64)]
        public virtual extern int GetChild2([In()] int index);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(65)]
        public virtual extern int FindChild2([MarshalAs(UnmanagedType.BStr)] [In()] string Tag);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(66)]
        public virtual extern void RemoveFromTree();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(67)]
        public virtual extern int GetParent2();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(68)]
        public virtual extern int FirstChild2();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(69)]
        public virtual extern int LastChild2();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(70)]
        public virtual extern int NextSibling2();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(71)]
        public virtual extern int PreviousSibling2();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(72)]
        public virtual extern void GetRoot2();

        /// <summary>
        /// UnmanagedType.Struct marshals Content as a VARIANT. A managed string becomes VT_BSTR and
        /// a byte[] becomes a SAFEARRAY of bytes, so the managed signature takes either text or
        /// binary data.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(73)]
        public virtual extern void QEncodeContent([MarshalAs(UnmanagedType.BStr)] [In()] string charset, [MarshalAs(UnmanagedType.Struct)] [In()] object Content);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(74)]
        public virtual extern void BEncodeContent([MarshalAs(UnmanagedType.BStr)] [In()] string charset, [MarshalAs(UnmanagedType.Struct)] [In()] object Content);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(75)]
        public virtual extern void UpdateAttribute([MarshalAs(UnmanagedType.BStr)] [In()] string name, [MarshalAs(UnmanagedType.BStr)] [In()] string value);

        /// <summary>
        /// The VARIANT result is converted back to object, so the caller must check its runtime
        /// type. For example, a SAFEARRAY of VT_UI1 arrives as byte[], and a VT_BSTR arrives as
        /// string.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(76)]
        public virtual extern object DecodeContent();

        /// <summary>
        /// zipFlag and encryptFlag are plain 32-bit ints with no bool conversion on the managed
        /// side. Content is marshaled as a VARIANT, as in QEncodeContent.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(77)]
        public virtual extern void SetBinaryContent([In()] int zipFlag, [In()] int encryptFlag, [MarshalAs(UnmanagedType.BStr)] [In()] string password, [MarshalAs(UnmanagedType.Struct)] [In()] object Content);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(78)]
        public virtual extern object GetBinaryContent([In()] int unzipFlag, [In()] int decryptFlag, [MarshalAs(UnmanagedType.BStr)] [In()] string password);

        /// <summary>
        /// FindChild returns a node wrapper, while FindChild2 above, which takes the same argument,
        /// returns only an int.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(79)]
        public virtual extern ChilkatXml FindChild([MarshalAs(UnmanagedType.BStr)] [In()] string Tag);

        /// <summary>
        /// NewChild2 takes the same arguments as NewChild but returns nothing, so the new child is
        /// reachable only by navigating to it afterwards.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(80)]
        public virtual extern void NewChild2([MarshalAs(UnmanagedType.BStr)] [In()] string Tag, [MarshalAs(UnmanagedType.BStr)] [In()] string Content);

        /// <summary>
        /// ascending is passed as an int in this method and the four sort methods after it; no
        /// managed conversion from bool happens.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(81)]
        public virtual extern void SortByTag([In()] int ascending);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(82)]
        public virtual extern void SortByContent([In()] int ascending);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(83)]
        public virtual extern void SortByAttribute([MarshalAs(UnmanagedType.BStr)] [In()] string attrName, [In()] int ascending);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(84)]
        public virtual extern void SortRecordsByContent([MarshalAs(UnmanagedType.BStr)] [In()] string sortTag, [In()] int ascending);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(85)]
        public virtual extern void SortRecordsByAttribute([MarshalAs(UnmanagedType.BStr)] [In()] string sortTag, [MarshalAs(UnmanagedType.BStr)] [In()] string attrName, [In()] int ascending);

        /// <summary>
        /// Taking object instead of string lets a byte[] reach the native side as a SAFEARRAY, with
        /// no prior conversion of the data to a managed string.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(86)]
        public virtual extern int LoadXmlV([MarshalAs(UnmanagedType.Struct)] [In()] object xmlData);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(87)]
        public virtual extern void UpdateChildContent([MarshalAs(UnmanagedType.BStr)] [In()] string Tag, [MarshalAs(UnmanagedType.BStr)] [In()] string value);

        /// <summary>
        /// caseSensitive is a raw int flag. The int result is returned without conversion, as in
        /// ChildContentMatches.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(88)]
        public virtual extern int ContentMatches([MarshalAs(UnmanagedType.BStr)] [In()] string pattern, [In()] int caseSensitive);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(89)]
        public virtual extern int ChildContentMatches([MarshalAs(UnmanagedType.BStr)] [In()] string Tag, [MarshalAs(UnmanagedType.BStr)] [In()] string pattern, [In()] int caseSensitive);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(90)]
        public virtual extern void RemoveChild([MarshalAs(UnmanagedType.BStr)] [In()] string Tag);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispId(91)]
        public virtual extern int HasChildWithTag([MarshalAs(UnmanagedType.BStr)] [In()] string Tag);

        /// <summary>
        /// This has the same marshaling shape as HttpGet, with a URL BSTR in and an interface
        /// pointer out, and its result should be null-checked the same way.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(92)]
        public virtual extern ChilkatXml HttpPost([MarshalAs(UnmanagedType.BStr)] [In()] string url);

        /// <summary>
        /// The extern event's add and remove accessors are supplied by the runtime. Adding a
        /// handler connects through the object's connection point for _IChilkatXmlEvents, and
        /// removing the last handler disconnects it, so unsubscribing is what ends the native
        /// callbacks.
        /// </summary>
        public virtual extern event _IChilkatXmlEvents_ParsePercentDoneEventHandler ParsePercentDone;
    }
}
