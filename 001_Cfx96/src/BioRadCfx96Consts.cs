/*
 * Constant string keys for fluorescence, Ct, threshold and estimation values, each equal to its
 * name after the BRValue_ prefix.
 */
namespace Cfx96
{
    public static class BioRadCfx96Consts
    {
		public const string BRValue_FluorescenceValues = "FluorescenceValues";
		public const string BRValue_Ct = "Ct";
		public const string BRValue_Threashold = "Threashold";
		public const string BRValue_Estimation = "Estimation";
		public const string BRValue_OriginalEstimation = "OriginalEstimation";
		public const string BRValue_EstimationDescription = "EstimationDescription";
	}
}
