/*
 * Attached bool that focuses the element it is set on when it becomes true, e.g. to give a control
 * initial focus from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Utilities.Helpers {
    /*
     *      <Canvas>
     *          <TextBox Text="This textbox will have the focus when the app starts."
     *          extensions:FocusAttacher.Focus="True"/>
     *      </Canvas>
     */
    public class FocusAttacher {
        public static readonly DependencyProperty FocusProperty =
            DependencyProperty.RegisterAttached(
                "Focus",
                typeof(bool),
                typeof(FocusAttacher),
                new PropertyMetadata(false, FocusChanged)
                );

        public static bool GetFocus(DependencyObject d) {
            return (bool) d.GetValue(FocusProperty);
        }

        public static void SetFocus(DependencyObject d, bool value) {
            d.SetValue(FocusProperty, value);
        }

        private static void FocusChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // The callback runs only on a change, so setting true again while already true does
            // nothing, and setting it to false leaves the focus where it is.
            if ((bool) e.NewValue) {
                // The cast throws if the property is attached to something that is not a
                // UIElement.
                var ctrl = (UIElement) sender;
                ctrl.Focus();
            }
        }
    }
}
