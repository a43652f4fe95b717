/*
 * Describes a data holder that reports use and loading state and carries untyped data.
 */
using Utilities.MVVM;

namespace Utilities.DataVirtualization
{
	public interface IDataWrapper
	{
		bool IsInUse { get; }
		bool IsLoading { get; }
		object UnifiedData { get; set; }
	}
}
