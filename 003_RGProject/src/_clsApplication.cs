/*
 * Declares the managed view of the application's COM types. These are a dispatch-only event
 * interface, two creatable classes (application and automation) and dual interfaces for helper
 * objects such as heading tables, filename providers, responders, optics settings, spline filters
 * and temperature calibration points. Each member is extern and the runtime supplies its body, so
 * every call is marshalled to the COM object: strings go as BSTR, object parameters and results as
 * VARIANT, and interface results as COM pointers. The application object gives access to its
 * automation object through Automation() and raises ExperimentChanged through the __clsApplication
 * source interface.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RGProject
{
	/// <summary>
	/// This is a dispatch-only source interface, so COM delivers its calls through
	/// IDispatch::Invoke using DispId 1. A sink such as __clsApplication_SinkHelper must implement
	/// it.
	/// </summary>
	[ComImport]
	[Guid("1cf44d03-49ad-43f3-9fdd-8ee875c2c0f1")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface __clsApplication
	{
		/// <summary>
		/// PreserveSig keeps the declared void signature exactly as written. The experiment
		/// argument arrives as an IDispatch pointer, which the runtime marshals to an object.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
		void ExperimentChanged([In] bool ExperimentReferenceDifferent, [MarshalAs(UnmanagedType.IDispatch), In] object NewExperimentUntyped);
	}

	/// <summary>
	/// The Guid here is the class id, so creating this class with new makes the COM object
	/// registered under that id. ComSourceInterfaces names __clsApplication as the interface
	/// through which events come out.
	/// </summary>
	[ComImport]
	[Guid("c6b4b1a5-393d-49be-b380-7a3ce4095e26")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces("RGProject.__clsApplication\0\0")]
	public class clsApplicationClass : _clsApplication, clsApplication, __clsApplication_Event
	{
		/// <summary>
		/// Each DispId on this class matches the number on the same method in _clsApplication, so
		/// the class and the interface resolve to the same COM member.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809386)]
		public virtual extern void ShowNewChanges();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809390)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern clsAutomation Automation();

		/// <summary>
		/// A caller that leaves out EndProcess passes false.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809391)]
		public virtual extern void Quit([In] bool EndProcess = false);

		/// <summary>
		/// The runtime supplies the add and remove accessors; they attach handlers to the COM
		/// object's __clsApplication events.
		/// </summary>
		public virtual extern event __clsApplication_ExperimentChangedEventHandler ExperimentChanged;
	}

	/// <summary>
	/// The FDual flag means clients can call this interface through its vtable or through
	/// IDispatch. FNonExtensible means its dispatch set is fixed to the members listed here.
	/// </summary>
	[ComImport]
	[Guid("aea6a3f9-db32-4eb8-ac70-8b283cf4594e")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _clsApplication
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809386)]
		void ShowNewChanges();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809390)]
		[return: MarshalAs(UnmanagedType.Interface)]
		clsAutomation Automation();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809391)]
		void Quit([In] bool EndProcess = false);
	}

	/// <summary>
	/// Implements both the automation interface and the responder interface, so a single COM object
	/// serves both roles.
	/// </summary>
	[ComImport]
	[Guid("93670808-b818-44d6-805b-09260dbfb557")]
	[ClassInterface(ClassInterfaceType.None)]
	public class clsAutomationClass : _clsAutomation, clsAutomation, _clsIResponder
	{
		/// <summary>
		/// These DispIds match _clsAutomation. The responder methods further down carry no DispId
		/// here, while _clsIResponder gives them their numbers.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809346)]
		public virtual extern void Use([MarshalAs(UnmanagedType.BStr), In] string LogFile);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809347)]
		public virtual extern void StopRun();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809348)]
		public virtual extern void AutoTest();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809350)]
		public virtual extern void OpenExperiment([MarshalAs(UnmanagedType.BStr), In] string Filename);

		/// <summary>
		/// UnmanagedType.Struct on an object means a VARIANT, so the analysis comes back in
		/// whatever shape the COM side puts into that VARIANT.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809351)]
		[return: MarshalAs(UnmanagedType.Struct)]
		public virtual extern object GetQuantAnalysis([MarshalAs(UnmanagedType.BStr), In] string ChannelName, [In] double Threshold);

		/// <summary>
		/// Buttons uses the VBA message-box style enumeration, and MaximumDisplayedSeconds is
		/// passed on as a plain int.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Notify([MarshalAs(UnmanagedType.BStr), In] string Message, [In] VBA.VbMsgBoxStyle Buttons, [In] int MaximumDisplayedSeconds);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void NotifyProgress([MarshalAs(UnmanagedType.BStr), In] string Message);

		/// <summary>
		/// Both response methods return a bool, and UnattendedAnswer is passed in next to the
		/// question as its own argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern bool ObtainResponseYesNo([MarshalAs(UnmanagedType.BStr), In] string Question, [In] bool UnattendedAnswer, [In] bool DoNotShowAgain, [In] int MaximumDisplayedSeconds);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern bool ObtainResponseOKCancel([MarshalAs(UnmanagedType.BStr), In] string Question, [In] bool UnattendedAnswer, [In] bool DoNotShowAgain, [In] int MaximumDisplayedSeconds);
	}

	/// <summary>
	/// Use here has DispId 1610809346, the same as NotifyProgress in _clsIResponder. This causes no
	/// clash, because dispatch ids only need to be unique within one interface.
	/// </summary>
	[ComImport]
	[Guid("b93a4c9e-71d0-4e84-866f-d7a3dab82381")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _clsAutomation
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809346)]
		void Use([MarshalAs(UnmanagedType.BStr), In] string LogFile);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809347)]
		void StopRun();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809348)]
		void AutoTest();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809350)]
		void OpenExperiment([MarshalAs(UnmanagedType.BStr), In] string Filename);

		/// <summary>
		/// The Threshold is marshalled as a double, and the channel is named as a BSTR string.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809351)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetQuantAnalysis([MarshalAs(UnmanagedType.BStr), In] string ChannelName, [In] double Threshold);
	}

	/// <summary>
	/// Add takes a heading together with its width, visibility and format. Four getters then return
	/// headings, formats, widths and visibilities, each as a VARIANT.
	/// </summary>
	[ComImport]
	[Guid("1EA7740B-C696-4BE5-B125-571A44889401")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _clsDataTableHeadings
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809344)]
		void Add([MarshalAs(UnmanagedType.BStr), In] string Heading, [In] double Width, [In] bool Visibility, [MarshalAs(UnmanagedType.BStr), In] string Format);

		/// <summary>
		/// Returns a VARIANT rather than a typed array, so a caller must cast or index the object
		/// itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809345)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object Headings();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809346)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object Formats();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809347)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object Widths();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809348)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object Visibilities();
	}

	/// <summary>
	/// Use takes a path as a BSTR, and GetNewFilenameByExtension takes an extension and returns a
	/// filename as a BSTR.
	/// </summary>
	[ComImport]
	[Guid("317c161d-7ba7-4262-805c-cf32c18c7de5")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _clsFilenameProvider
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809344)]
		void Use([MarshalAs(UnmanagedType.BStr), In] string Path);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809345)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetNewFilenameByExtension([MarshalAs(UnmanagedType.BStr), In] string Extension);
	}

	/// <summary>
	/// BuildResource takes a path and returns the library's XML object as a COM interface pointer.
	/// </summary>
	[ComImport]
	[Guid("ba934ca0-20b3-410a-b7c8-e59fafac822e")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _clsIRepResourceProvider
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809344)]
		[return: MarshalAs(UnmanagedType.Interface)]
		FarEdgeLibrary.XML BuildResource([MarshalAs(UnmanagedType.BStr), In] string Path);
	}

	/// <summary>
	/// Declares DispIds 1610809345 to 1610809348 for the four responder members that
	/// clsAutomationClass also exposes.
	/// </summary>
	[ComImport]
	[Guid("77a7ef71-8845-42a2-83b3-7145ee775740")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _clsIResponder
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809345)]
		void Notify([MarshalAs(UnmanagedType.BStr), In] string Message, [In] VBA.VbMsgBoxStyle Buttons, [In] int MaximumDisplayedSeconds);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809346)]
		void NotifyProgress([MarshalAs(UnmanagedType.BStr), In] string Message);

		/// <summary>
		/// The question and the two flags travel as BSTR and bools, and the answer comes back as a
		/// bool.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809347)]
		bool ObtainResponseYesNo([MarshalAs(UnmanagedType.BStr), In] string Question, [In] bool UnattendedAnswer, [In] bool DoNotShowAgain, [In] int MaximumDisplayedSeconds);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809348)]
		bool ObtainResponseOKCancel([MarshalAs(UnmanagedType.BStr), In] string Question, [In] bool UnattendedAnswer, [In] bool DoNotShowAgain, [In] int MaximumDisplayedSeconds);
	}

	/// <summary>
	/// IsRunning is the interface's only member, with DispId 1610809345.
	/// </summary>
	[ComImport]
	[Guid("6541577d-f56e-497c-8f0a-fa39e3535651")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _clsLoader
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809345)]
		bool IsRunning();
	}

	/// <summary>
	/// The optics value is an int, passed in through Use and read back through GetOpticsValue;
	/// LEDExists takes an int index and LEDCount returns an int.
	/// </summary>
	[ComImport]
	[Guid("1007AEF1-4CC1-4509-A322-F55094A31DA6")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _clsOpticsConfiguration
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809344)]
		void Use([In] int OpticsValue);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809345)]
		int GetOpticsValue();

		/// <summary>
		/// Index is passed unchanged to the COM side; nothing here checks it against LEDCount.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809346)]
		bool LEDExists([In] int Index);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809347)]
		int LEDCount();
	}

	/// <summary>
	/// Looks up user-interface controls by name string and returns their handle, text, visibility
	/// or grid cell value.
	/// </summary>
	[ComImport]
	[Guid("72b134d6-f156-495a-abda-648f9aafcd1c")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _clsRegressionTest
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809344)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Scripting.Dictionary GetControlInfo();

		/// <summary>
		/// Returns the window handle as a 32-bit int.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809345)]
		int GetControlHWnd([MarshalAs(UnmanagedType.BStr), In] string Control);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809346)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetControlText([MarshalAs(UnmanagedType.BStr), In] string Control);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809347)]
		bool GetControlVisibility([MarshalAs(UnmanagedType.BStr), In] string Control);

		/// <summary>
		/// Row and Col are plain ints that are passed through without any check in managed code.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809348)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetGridValue([MarshalAs(UnmanagedType.BStr), In] string Control, [In] int Row, [In] int Col);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809349)]
		void DumpControls();
	}

	/// <summary>
	/// Converts between input and output values in both directions. It is set up either from two
	/// VARIANT arguments or from an XML object, and it can write itself back out as XML under a
	/// given name.
	/// </summary>
	[ComImport]
	[Guid("2063b52a-2cb6-4faa-a63d-5fb5ffe08daf")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _clsSplineFilter
	{
		/// <summary>
		/// Inputs and Outputs are passed as VARIANTs, so any array shape goes through to the COM
		/// side unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809346)]
		void Use([MarshalAs(UnmanagedType.Struct), In] object Inputs, [MarshalAs(UnmanagedType.Struct), In] object Outputs);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809347)]
		void UseXML([MarshalAs(UnmanagedType.Interface), In] FarEdgeLibrary.XML XML);

		/// <summary>
		/// OutputToInput, declared below, takes the opposite direction.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809349)]
		double InputToOutput([In] double InputValue);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809350)]
		double OutputToInput([In] double OutputValue);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809351)]
		[return: MarshalAs(UnmanagedType.Interface)]
		FarEdgeLibrary.XML AsXML([MarshalAs(UnmanagedType.BStr), In] string Name);
	}

	/// <summary>
	/// Holds calibration points that are assigned as two VARIANTs, read and written per index
	/// through AppliedValues, and copied through Clone.
	/// </summary>
	[ComImport]
	[Guid("d920ec0e-afd8-4af5-affc-94b82a589166")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _clsTempCalPoints
	{
		/// <summary>
		/// The getter and setter share DispId 1745027072 because together they form one indexed COM
		/// property. IDispatch tells them apart by property-get versus property-put invocation.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1745027072)]
		double get_AppliedValues([In] int Index);

		/// <summary>
		/// p1 is the new value stored at Index.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1745027072)]
		void set_AppliedValues([In] int Index, [In] double p1);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809347)]
		void Assign([MarshalAs(UnmanagedType.Struct), In] object SetValues, [MarshalAs(UnmanagedType.Struct), In] object AppliedValues);

		/// <summary>
		/// Returns a new clsTempCalPoints interface pointer.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809348)]
		[return: MarshalAs(UnmanagedType.Interface)]
		clsTempCalPoints Clone();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809349)]
		[return: MarshalAs(UnmanagedType.Interface)]
		FarEdgeLibrary.XML AsXML([MarshalAs(UnmanagedType.BStr), In] string Name);
	}
}
