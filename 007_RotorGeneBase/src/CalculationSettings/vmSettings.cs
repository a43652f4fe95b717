using DeviceDriverLib;
using Utilities.MVVM;

namespace RotorGeneBase.CalculationSettings
{
	public class vmSettings : MultiViewWorkspace<viewSettings>, ICalculationSettings
	{
		public bool isDefaultSettings;
		public string SettingsString
		{
			get
			{
				return settings.ToString();
			}
			// Null leaves the current settings unchanged. Text without normalisation settings gives
			// the defaults and IsDefaultSettings becomes true; nothing here sets it back to false.
			set
			{
				if (value != null)
				{
					Settings = new CalculationSettings(value);
					if (Settings.NormalisationSettings == null)
						isDefaultSettings = true;
				}
			}
		}

		public bool IsDefaultSettings
		{
			get
			{
				return isDefaultSettings;
			}
		}

		private CalculationSettings settings = new CalculationSettings(null);

		public CalculationSettings Settings
		{
			get
			{
				return settings;
			}
			set
			{
				settings = value;
				OnPropertyChanged(o => o.Settings);
			}
		}
	}
}
