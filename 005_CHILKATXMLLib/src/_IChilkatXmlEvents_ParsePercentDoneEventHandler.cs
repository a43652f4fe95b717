/*
 * Delegate type through which ParsePercentDone progress values reach managed handlers.
 */
using System.Runtime.InteropServices;

namespace CHILKATXMLLib
{
	[ComVisible(false)]
	public delegate void _IChilkatXmlEvents_ParsePercentDoneEventHandler([In] int percentDone);
}
