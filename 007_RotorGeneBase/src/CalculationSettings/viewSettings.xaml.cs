/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace RotorGeneBase.CalculationSettings
{
    /// <summary>
    /// Interaction logic for viewSettings.xaml
    /// </summary>
    public partial class viewSettings : UserControl 
    {
        public viewSettings()
        {
            InitializeComponent();
        }
    }
}
