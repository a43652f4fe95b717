using System.Windows;
using System.Windows.Controls;
using Cfx96.FileData;

namespace Cfx96.CalculationSettings
{
    public partial class viewSettings : UserControl
    {
        /// <summary>
        /// Its grid is empty, so this view shows no settings fields.
        /// </summary>
        public viewSettings()
        {
            InitializeComponent();
        }
    }
}
