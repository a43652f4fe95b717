/*
 * Declares an attribute that tags one property or field with a CloneType value fixed at
 * construction.
 */
using System;

namespace Utilities.Helpers {
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
  public class CloneTypeAttribute : Attribute {
    public CloneType CloneType { get; private set; }

    public CloneTypeAttribute(CloneType cloneType) {
      CloneType = cloneType;
    }
  }
}
