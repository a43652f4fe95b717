/*
 * Declares two attributes, each allowed at most once per class: one stores a Type and a
 * CloneHierarchyRestriction value passed to its constructor, and the other holds no data and acts
 * only by being present.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Compression;

namespace Utilities.Helpers
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class CloneHierarchyRestrictionAttribute : Attribute
    {
        /// <summary>
        /// Both setters are private, so the pair is fixed once the constructor has run.
        /// </summary>
        public Type RestrictionType
        {
            get => _restrictionType;
            private set => _restrictionType = value;
        }
        public CloneHierarchyRestriction Restriction
        {
            get => _restriction;
            private set => _restriction = value;
        }
        public CloneHierarchyRestrictionAttribute(Type restrictionType, CloneHierarchyRestriction restriction)
        {
            RestrictionType = restrictionType;
            Restriction = restriction;
        }

        private Type _restrictionType;
        private CloneHierarchyRestriction _restriction;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class CloneFieldRestrictionAttribute : Attribute
	{
        public CloneFieldRestrictionAttribute()
		{	
		}
	}
}
