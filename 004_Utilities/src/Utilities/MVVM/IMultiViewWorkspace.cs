using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Utilities.MVVM
{
    /// <summary>
    /// Workspace view model that raises RequestClose so its host can close it, and is disposed
    /// afterwards.
    /// </summary>
    public interface IWorkspaceViewModel : INotifyPropertyChanged, IDisposable
    {
        event EventHandler RequestClose;
        ICommand CloseCommand { get; }
    }

    /// <summary>
    /// Workspace with a caption that its host can set, e.g. the menu item that created it.
    /// </summary>
    public interface IMultiViewWorkspace
    {
        string DisplayName { get; set; }
    }

    public interface ICloseNotified
    {
        /// <summary>        
        /// The method that calls OnClose() when a workspace control is closed. You can use this to, e.g store information, e.g. which page in an application is active.
        /// </summary>
        void OnClose();
    }
}
