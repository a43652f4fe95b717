/*
 * Lists the choices for placing, replacing or skipping a duplicate item.
 */
namespace Wintellect.PowerCollections
{
	internal enum DuplicatePolicy
	{
		InsertFirst,
		InsertLast,
		ReplaceFirst,
		ReplaceLast,
		DoNothing,
	}
}
