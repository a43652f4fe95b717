/*
 * Attached property for a TextBox. Setting it to true subscribes a PreviewKeyDown handler that
 * selects all the text when Enter is pressed, and setting it to false unsubscribes that handler.
 * The handler is static and is shared by every text box that uses it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Utilities.Helpers
{
	/// <summary>
	/// Хелпер для TextBox'а
	/// </summary>
	public class TextBoxHelper
	{
		/// <summary>
		/// Выделять весь текст, при нажатии enter
		/// </summary>
		public static readonly DependencyProperty SelectAllOnEnterKeyDownProperty =
			DependencyProperty.RegisterAttached("SelectAllOnEnterKeyDown", typeof(bool), typeof(TextBoxHelper),
			                                    new UIPropertyMetadata(false, SelectAllOnEnterKeyDownChanged));

		#region Methods

		public static bool GetSelectAllOnEnterKeyDown(TextBox obj)
		{
			return (bool) obj.GetValue(SelectAllOnEnterKeyDownProperty);
		}

		public static void SetSelectAllOnEnterKeyDown(TextBox obj, bool value)
		{
			obj.SetValue(SelectAllOnEnterKeyDownProperty, value);
		}
		
		private static void SelectAllOnEnterKeyDownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var textBox = d as TextBox;
			if (textBox == null) return;

			// WPF calls this callback only when the value actually changes, so subscribing and
			// unsubscribing alternate and a box never gets the handler twice.
			if ((bool)e.NewValue)
				textBox.PreviewKeyDown += OnTextBoxPreviewKeyDown;
			else
				textBox.PreviewKeyDown -= OnTextBoxPreviewKeyDown;
		}

		private static void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// The event is not marked handled, so Enter still reaches the text box after the
			// selection.
			if (e.Key == Key.Return)
			{
				var element = sender as TextBox;
				if (element != null)
					element.SelectAll();
			}
		}
		#endregion
	}
}
