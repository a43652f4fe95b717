/*
 * Gives a view model a close command and an auto-close flag.
 */
using System.Windows.Input;
using CommonLib;

namespace Utilities.MVVM
{
    public interface IClosableViewModel
    {
        ICommand CloseCommand { get; }
        bool IsAutoClose { get; }
    }
}
