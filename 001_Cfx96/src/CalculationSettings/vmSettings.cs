/*
 * A view model that gives viewSettings the CFX96 calculation settings and converts them to and
 * from a string through SettingsString.
 */
using System.Windows;
using DeviceDriverLib;
using Utilities.MVVM;

namespace Cfx96.CalculationSettings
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
			set
			{
				// A null string is ignored. When CreateFromString returns null, fresh defaults are
				// used and isDefaultSettings is set, and nothing here ever resets it.
				if (value != null)
				{ 
					Settings = DeviceDriverLib.CalculationSettings.CreateFromString<BioRadCfx96CalculationSettings>(value);
					if (Settings == null)
					{
						Settings = new BioRadCfx96CalculationSettings();
						isDefaultSettings = true;
					}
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

		private BioRadCfx96CalculationSettings settings = new BioRadCfx96CalculationSettings();

		public BioRadCfx96CalculationSettings Settings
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
