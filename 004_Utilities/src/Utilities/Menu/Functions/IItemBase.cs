/*
 * Declares what a menu entry shows: its caption plus large and small images.
 */
using System.Windows.Media.Imaging;

namespace Utilities.Menu.Functions
{
    public interface IItemBase
    {
        string MenuCaption { get; }
        BitmapImage BigImage { get; }
        BitmapImage SmallImage { get; }
    }
}
