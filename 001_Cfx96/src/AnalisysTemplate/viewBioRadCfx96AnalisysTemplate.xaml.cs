using System.Windows;
using System.Windows.Controls;

namespace Cfx96.AnalisysTemplate
{
  /// <summary>
  /// Interaction logic for viewBioRadCfx96AnalisysTemplate.xaml
  /// </summary>
  public partial class viewBioRadCfx96AnalisysTemplate : UserControl
  {
    /// <summary>
    /// Code-behind only; the buttons run the view model's commands through their bindings.
    /// </summary>
    public viewBioRadCfx96AnalisysTemplate()
    {
      // Builds the named buttons and text boxes from the XAML.
      InitializeComponent();
    }
  }
}
