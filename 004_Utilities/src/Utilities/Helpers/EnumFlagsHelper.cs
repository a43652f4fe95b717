/*
 * Bit-flag helpers: Has and Is compare two Enum values of the same runtime type and throw
 * InvalidOperationException otherwise, while the int overloads set or clear bits.
 */
using System;

namespace Utilities.Helpers
{
    public static class EnumFlagsHelper
    {
        public static bool Has(this Enum obj, Enum flag)
        {
            if (obj.GetType() != flag.GetType()) throw new InvalidOperationException("Enum type mismatch");
            // Widening to long handles any underlying type; e.g. 0b0110 with flag 0b0010 gives 2,
            // so Has is true. A zero flag always yields false.
            long iObj = Convert.ToInt64(obj);
            long iFlag = Convert.ToInt64(flag);

            return ((iObj & iFlag) != 0);
        }

        public static bool Is(this Enum obj, Enum flag)
        {
            if (obj.GetType() != flag.GetType()) throw new InvalidOperationException("Enum type mismatch");

            // This is exact equality: Read|Write Is Read returns false.
            return obj.Equals(flag);
        }

        public static void Set(ref int set, int flag)
        {
            set = Set(set, flag);
        }

        public static void Reset(ref int set, int flag)
        {
            set = Reset(set, flag);
        }

        public static int Set(int set, int flag, bool value)
        {
            if (value)
                return Set(set, flag);
            else return Reset(set, flag);
        }

        public static int Set(int set, int flag)
        {
            return set | flag;
        }

        public static int Reset(int set, int flag)
        {
            return set & ~flag;
        }
    }
}
