using System.Windows;

namespace Utilities.MVVM
{
    /// <summary>
    /// A workspace shown through a TView that is created on first use with this workspace as its
    /// DataContext.
    /// </summary>
    public abstract class MultiViewWorkspace<TView> : ViewModelBase, IMultiViewWorkspace
        where TView : FrameworkElement, new()
    {
        private TView _view;
        public TView View
        {
            get { return _view ?? (_view = new TView { DataContext = this }); }
        }
    }
}
