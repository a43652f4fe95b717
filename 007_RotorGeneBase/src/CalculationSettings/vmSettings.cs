using DeviceDriverLib;
using RotorGeneBase.XmlParsing;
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
			// The shown settings always hold normalisation settings, for the view to edit.
			set
			{
				if (value != null)
				{
					var read = new CalculationSettings(value);
					if (read.NormalisationSettings == null)
					{
						isDefaultSettings = true;
						read.NormalisationSettings = new NormalisationSettings();
					}
					Settings = read;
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

		private CalculationSettings settings = new CalculationSettings(null) { NormalisationSettings = new NormalisationSettings() };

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
