/*
 * Defines a two-value clone mode and a flags enum of restriction levels, where each combined
 * member is the union of the single bits 1, 2 and 4, so RestrictAll is 7.
 */
using System;
using CommonLib;

namespace Utilities.Helpers
{
	public enum CloneType
	{
		Shallow,
		Skip
	}

	[Flags]
	public enum CloneHierarchyRestriction
	{
		RestrictNone = 0,
		RestrictThis = 1,
		RestrictUpThis = 2,
		RestrictDownThis = 4,
		RestrictThisAndUp = RestrictThis | RestrictUpThis,
		RestrictThisAndDown = RestrictThis | RestrictDownThis,
		RestrictAllButThis = RestrictUpThis | RestrictDownThis,
		RestrictAll = RestrictThis | RestrictUpThis | RestrictDownThis
	}
}
