/*
 * Implements the dispatch-only source interface, so this object can receive ExperimentChanged
 * calls from the COM event source, and hands each call on to a single managed delegate. The cookie
 * field starts at zero.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RGProject
{
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class __clsApplication_SinkHelper : __clsApplication
	{
		public __clsApplication_ExperimentChangedEventHandler m_ExperimentChangedDelegate;

		public int m_dwCookie;

		public void ExperimentChanged(bool ExperimentReferenceDifferent, object NewExperimentUntyped)
		{
			// If no delegate is attached, the call is dropped without any error.
			if (this.m_ExperimentChangedDelegate != null)
			{
				this.m_ExperimentChangedDelegate(ExperimentReferenceDifferent, NewExperimentUntyped);
			}
		}

		internal __clsApplication_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_ExperimentChangedDelegate = null;
		}
	}
}
