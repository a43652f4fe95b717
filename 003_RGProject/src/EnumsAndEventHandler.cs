/*
 * Declares the enumerations and the event delegate shared with the COM type library; each
 * enumeration carries a GUID, which fixes its identity in the type library.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RGProject
{
	[Guid("0FB9D460-2471-4DC6-A51D-379236DA0303")]
	public enum AutomationExperimentState
	{
		/// <summary>
		/// Values are implicit and count up from zero: NotBegun is 0, Running is 1 and Stopped is
		/// 2. Reordering the members would change the numbers that COM callers receive.
		/// </summary>
		AEXP_NotBegun,
		AEXP_Running,
		AEXP_Stopped
	}

	[Guid("1BE8E81F-2A94-4D8D-901E-1E398F7B3182")]
	public enum FileSaveAsMenuConstants
	{
		FSA_RotorGeneRunFile,
		FSA_RotorGeneTemplate,
		FSA_RotorGeneRunArchive,
		FSA_CustomItems
	}

	[Guid("7033DFB6-783A-401D-A827-2561F2FA2000")]
	public enum SaveActionConstants
	{
		SAV_NoAction,
		SAV_SaveNormal,
		SAV_SaveTemplate,
		SAV_SaveArchive,
		SAV_SavePrevious
	}

	[ComVisible(false)]
	public delegate void __clsApplication_ExperimentChangedEventHandler([In] bool ExperimentReferenceDifferent, [MarshalAs(UnmanagedType.IDispatch), In] object NewExperimentUntyped);
}
