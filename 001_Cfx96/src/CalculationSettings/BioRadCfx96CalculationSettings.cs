/*
 * CFX96 calculation settings that add an MRParameters object, which the constructor creates so
 * that a new instance never holds null.
 */
using CommonLib;
using DeviceDriverLib;

namespace Cfx96.CalculationSettings
{
	public class BioRadCfx96CalculationSettings : DeviceDriverLib.CalculationSettings
	{
		public MRParameters MRParameters { get; set; }

		public BioRadCfx96CalculationSettings()
		{
			MRParameters = new MRParameters();
		}
	}
}
