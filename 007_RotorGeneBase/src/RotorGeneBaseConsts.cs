/*
 * Groups three public string constants in one static class so callers share the same literal
 * values.
 */
namespace RotorGeneBase
{
    public static class RotorGeneBaseConsts
    {
        #region constants
        public const string RGValue_FluorescenceValues = "FluorescenceValues";
        public const string RGValue_Ct = "Ct";
        public const string RGValue_Threashold = "Threashold";
        #endregion
    }
}
