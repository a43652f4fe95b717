/*
 * Exception type for CFX96 errors that keeps a message and the inner exception.
 */
using CommonLib;

namespace Cfx96
{
	public class BioRadCfx96Exception : System.Exception
	{
		public BioRadCfx96Exception(string message, System.Exception inner) : base(message, inner)
		{
		}
	}
}
