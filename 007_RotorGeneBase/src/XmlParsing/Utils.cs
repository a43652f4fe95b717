namespace RotorGeneBase.XmlParsing
{
    /// <summary>
    /// How the run files write booleans.
    /// </summary>
    public static class Utils
    {
        public const string TrueValue = "True";
        public const string FalseValue = "False";

        /// <summary>
        /// Null stays null, so the element is written empty.
        /// </summary>
        public static string ConvertBoolToRotorGene3000String(bool? value)
        {
            if (value == null)
                return null;
            return value.Value ? TrueValue : FalseValue;
        }
    }
}
