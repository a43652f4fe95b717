/*
 * Builds a menu item that runs a given action, taking its two images as a WPF BitmapImage, a
 * System.Drawing Bitmap or an Icon. ModuleUtilites.ConvertToBitmapImage converts Bitmap and Icon
 * inputs before they reach the base FunctionItem. The system name and action are wrapped in an
 * ActionFunction, which the Function override returns.
 */
using Utilities.ModuleStructure.Functions;
using Utilities.Utils;

namespace Utilities.Menu.Functions
{
    public class ActionItem : FunctionItem
    {
        public override Function Function { get { return _function; } }

        /// <summary>
        /// Created once per item; the action runs only when this function's Do is called.
        /// </summary>
        private readonly ActionFunction _function;

        public ActionItem(string caption, string systemName, System.Windows.Media.Imaging.BitmapImage bigImage, System.Windows.Media.Imaging.BitmapImage smallImage, System.Action action)
            : base(caption, bigImage, smallImage)
        {
            _function = new ActionFunction(systemName, action);
        }

        public ActionItem(string caption, string systemName, System.Drawing.Bitmap bigImage, System.Drawing.Bitmap smallImage, System.Action action)
            : base(caption, ModuleUtilites.ConvertToBitmapImage(bigImage), ModuleUtilites.ConvertToBitmapImage(smallImage))
        {
            _function = new ActionFunction(systemName, action);
        }

        /// <summary>
        /// Chains to the BitmapImage constructor after conversion, so the ActionFunction is created
        /// there.
        /// </summary>
        public ActionItem(string caption, string systemName, System.Drawing.Icon bigImage, System.Drawing.Icon smallImage, System.Action action)
            : this(caption, systemName, ModuleUtilites.ConvertToBitmapImage(bigImage), ModuleUtilites.ConvertToBitmapImage(smallImage), action)
        {
        }
    }
}
