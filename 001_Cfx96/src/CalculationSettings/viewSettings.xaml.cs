using System.Windows;
using System.Windows.Controls;

namespace Cfx96.CalculationSettings
{
    public partial class viewSettings : UserControl
    {
        /// <summary>
        /// Its fields are bound to the view model's Settings.
        /// </summary>
        public viewSettings()
        {
            InitializeComponent();
        }
    }
}
