/*
 * Declares a displayable menu entry: images, a command that receives the item itself, a button or
 * banner style, plus initialization and a validity check.
 */
using System.Windows.Media.Imaging;
using Utilities.MVVM;

namespace Utilities.Menu
{
    public interface IUserMenuItem
    {
        string DisplayName { get; }
        BitmapImage LargeImageSource { get; }
        BitmapImage SmallImageSource { get; }
        RelayCommand<IUserMenuItem> Command { get; }
        MenuItemType MenuItemType { get; }
        void Init();
        bool IsValid();
    }

    public enum MenuItemType
    {
        LargeButton,
        SmallButton,
        Banner
    }
}
