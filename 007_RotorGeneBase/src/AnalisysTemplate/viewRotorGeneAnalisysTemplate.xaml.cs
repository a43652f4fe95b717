using System.Windows.Controls;

namespace RotorGeneBase.AnalisysTemplate
{
    /// <summary>
    /// Шаблон анализа ротора.
    /// </summary>
    public partial class viewRotorGeneAnalisysTemplate : UserControl
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public viewRotorGeneAnalisysTemplate()
        {
            // Loads the XAML and creates btnSelectFile and txtFileName, which are null before this
            // call.
            InitializeComponent();
        }
    }
}
