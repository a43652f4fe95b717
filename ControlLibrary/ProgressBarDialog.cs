using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ControlLibrary.Popups
{
    /// <summary>
    /// One modeless progress window with a stack of levels, each a caption over a bar: Add pushes
    /// a level, Value moves the newest one, Remove pops it. Callers work on the UI thread while it
    /// is shown, so each change lets the window repaint before returning.
    /// </summary>
    public static class ProgressBarDialog
    {
        private static Window _window;
        private static StackPanel _levels;

        public static bool IsShown
        {
            get { return _window != null; }
        }

        public static void Show(string title)
        {
            if (_window == null)
            {
                _levels = new StackPanel { Margin = new Thickness(12) };
                _window = new Window
                {
                    Content = _levels,
                    Width = 420,
                    SizeToContent = SizeToContent.Height,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    ShowInTaskbar = false,
                    Topmost = true
                };
                _window.Show();
            }
            _window.Title = title;
            Repaint();
        }

        public static void Add(int value, int max, string text)
        {
            _levels.Children.Add(new TextBlock { Text = text, Margin = new Thickness(0, 4, 0, 2) });
            _levels.Children.Add(new ProgressBar { Maximum = max, Value = value, Height = 18 });
            Repaint();
        }

        public static int Value
        {
            set
            {
                ((ProgressBar)_levels.Children[_levels.Children.Count - 1]).Value = value;
                Repaint();
            }
        }

        public static void Remove()
        {
            var count = _levels?.Children.Count ?? 0;
            if (count == 0)
                return;
            _levels.Children.RemoveRange(count - 2, 2);
            Repaint();
        }

        public static void Hide()
        {
            if (_window == null)
                return;
            _window.Close();
            _window = null;
            _levels = null;
        }

        private static void Repaint()
        {
            _window.Dispatcher.Invoke(DispatcherPriority.Background, new System.Action(() => { }));
        }
    }
}
