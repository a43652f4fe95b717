using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace Utilities.Helpers {
    /*
     * <Grid extensions:EnterKeyTraversal.ManageEnterKeyContainer="True">
     */
    public class EnterKeyTraversal {
        /// <summary>
        /// Identifies the <see cref="ManageEnterKeyContainer"/> attached property.
        /// </summary>
        public static readonly DependencyProperty ManageEnterKeyContainerProperty =
            DependencyProperty.RegisterAttached("ManageEnterKeyContainer", typeof(FrameworkElement), typeof(EnterKeyTraversal),
                    new PropertyMetadata(null, ManageEnterKeyContainerChangedCallback));

        /// <summary>
        /// Sets a value indicating whether the element and all its children should traverse to the next element on "Enter" key press.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="value"></param>
        public static void SetManageEnterKeyContainer(DependencyObject control, FrameworkElement value) {
            control.SetValue(ManageEnterKeyContainerProperty, value);
        }

        /// <summary>
        /// Gets a value indicating whether the element and all its children should traverse to the next element on "Enter" key press.
        /// </summary>
        /// <param name="control"></param>
        public static FrameworkElement GetManageEnterKeyContainer(DependencyObject control) {
            return (FrameworkElement) control.GetValue(ManageEnterKeyContainerProperty);
        }

        /// <summary>
        /// Called when the <see cref="ManageEnterKeyContainerProperty"/> attached propery is changed.
        /// </summary>
        private static void ManageEnterKeyContainerChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // Hook up support for traversing to the next element on "Enter" key press.
            var oldElement = e.OldValue as FrameworkElement;
            if (oldElement != null) {
                oldElement.PreviewKeyDown -= OnControlPreviewKeyDown;
            }

            var newElement = e.NewValue as FrameworkElement;
            if (newElement != null) {
                // The handler goes on the container given as the value, not on the element that
                // owns the property, so one container handles Enter for every focused child inside
                // it.
                newElement.PreviewKeyDown += OnControlPreviewKeyDown;
            }
        }

        /// <summary>
        /// Moves the focus to the next control on "Enter" key press when the focused control allows it.
        /// </summary>
        private static void OnControlPreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                // The check uses the keyboard-focused element, not the sender, because the event
                // reaches the container by tunneling.
                var element = Keyboard.FocusedElement as FrameworkElement;
                if (element != null) {
                    bool b = CanMoveFocus(element);
                    if (b) {
                        // A part inside a control template also needs the templated control's
                        // permission, so for example a template's TextBox cannot bypass a ComboBox
                        // rule.
                        if (element.TemplatedParent != null) {
                            b = CanMoveFocus(element.TemplatedParent);
                        }
                    }
                    if (b) {
                        element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        // Marking it handled keeps Enter from reaching the focused control once
                        // focus has moved.
                        e.Handled = true;
                    }
                }
            }
        }

        /// attached property PreventEnterKeyTraversal 

        /// <summary>
        /// Identifies the PreventEnterKeyTraversal attached property.
        /// </summary>
        public static readonly DependencyProperty PreventEnterKeyTraversalProperty =
            DependencyProperty.RegisterAttached("PreventEnterKeyTraversal", typeof(bool), typeof(EnterKeyTraversal),
                    new PropertyMetadata(false));

        /// <summary>
        /// Sets the value of <see cref="PreventEnterKeyTraversalProperty"/>.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="value"></param>
        public static void SetPreventEnterKeyTraversal(DependencyObject control, bool value) {
            control.SetValue(PreventEnterKeyTraversalProperty, value);
        }

        /// <summary>
        /// Gets the value of <see cref="PreventEnterKeyTraversalProperty"/>.
        /// </summary>
        /// <param name="control"></param>
        public static bool GetPreventEnterKeyTraversal(DependencyObject control) {
            return (bool) control.GetValue(PreventEnterKeyTraversalProperty);
        }

        /// <summary>
        /// Returns false when Enter has its own meaning: an explicit opt-out, a control that asks
        /// for Enter, a multiline TextBox, an open drop-down, a button, or anything inside a
        /// DataGrid.
        /// </summary>
        private static bool CanMoveFocus(DependencyObject element) {
            if (GetPreventEnterKeyTraversal(element)) {
                return false;
            } else {
                // A control's own IEnterKeySpecialBehavior answer takes precedence over the
                // visual-type rules below.
                if (element is IEnterKeySpecialBehavior) {
                    return !((IEnterKeySpecialBehavior) element).IsNeedEnterKey;
                } else {
                    var visual = element as Visual;
                    if (visual != null) {
                        if (visual is TextBox && ((TextBox)visual).AcceptsReturn) {
                            return false;
                        }
                        if (visual is ComboBox && ((ComboBox)visual).IsDropDownOpen) {
                            return false;
                        }
                        var comboBox = visual.GetVisualParent<ComboBox>();
                        if (comboBox != null && comboBox.IsDropDownOpen) {
                            return false;
                        }
                        if ((visual is ButtonBase) || (visual.GetVisualParent<ButtonBase>() != null)) {
                            return false;
                        }
                        if (visual.GetVisualParent<DataGrid>() != null) {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        #region EnterKeyCommand
        /// <summary>
        /// определение команды выполняемой при нажатии кнопки Enter
        /// </summary>
        public static readonly DependencyProperty EnterKeyCommandProperty =
            DependencyProperty.RegisterAttached("EnterKeyCommand", typeof(ICommand), typeof(EnterKeyTraversal),
                    new PropertyMetadata(null, EnterKeyCommandChangedCallback));
        /// <summary>
        /// Sets the value of <see cref="EnterKeyCommandProperty"/>.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="value"></param>
        public static void SetEnterKeyCommand(DependencyObject control, ICommand value) {
            control.SetValue(EnterKeyCommandProperty, value);
        }
        /// <summary>
        /// Gets the value of <see cref="EnterKeyCommandProperty"/>.
        /// </summary>
        /// <param name="control"></param>
        public static ICommand GetEnterKeyCommand(DependencyObject control) {
            return (ICommand) control.GetValue(EnterKeyCommandProperty);
        }

        private static void EnterKeyCommandChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var element = d as UIElement;
            if (element != null) {
                // Removing the handler first keeps it from being attached twice when the command
                // is changed. The handler stays attached even after the command is set to null,
                // but then it does nothing. It also runs for a key already handled, since an
                // enclosing Enter traversal container tunnels first and marks Enter handled.
                element.RemoveHandler(UIElement.PreviewKeyDownEvent, (KeyEventHandler) OnControlCommandPreviewKeyDown);
                element.AddHandler(UIElement.PreviewKeyDownEvent, (KeyEventHandler) OnControlCommandPreviewKeyDown, true);
            }
        }
        private static void OnControlCommandPreviewKeyDown(object sender, KeyEventArgs e) {
            // Enter is not marked handled, so the key still reaches the control and any Enter
            // traversal handler inside it.
            if (e.Key == Key.Return) {
                var control = (DependencyObject) sender;
                var command = GetEnterKeyCommand(control);
                if (command != null) {
                    if (command.CanExecute(null)) {
                        command.Execute(null);
                    }
                }
            }
        }
        #endregion
    }
}
