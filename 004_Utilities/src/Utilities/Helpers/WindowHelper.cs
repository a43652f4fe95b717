using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Utilities.Helpers
{
    /// <summary>
    /// Класс с методами для отрисовки окон нестандартным способом.
    /// </summary>
    public static class WindowHelper
	{
        #region Fields

		/// <summary>
		/// an application-defined icon was set.
		/// </summary>
		private const uint WM_SETICON = 128;

		/// <summary>
		/// These SetWindowPos flags keep the current position, size and Z-order, so the zero
		/// coordinates and IntPtr.Zero passed with them are ignored. SWP_FRAMECHANGED makes Windows
		/// recalculate and redraw the frame after a style change.
		/// </summary>
		private const int SWP_NOSIZE = 0x0001;
		private const int SWP_NOMOVE = 0x0002;
		private const int SWP_NOZORDER = 0x0004;
		private const int SWP_FRAMECHANGED = 0x0020;
		
		/// <summary>
		/// Меняет доп настройки окна.
		/// </summary>
		private const int GWL_EXSTYLE = -20;

		/// <summary>
		/// Меняет настройки окна.
		/// </summary>
		private const int GWL_STYLE = -16;

		/// <summary>
		/// Styles
		/// </summary>
		private const int WS_SYSMENU = 0x80000;

		/// <summary>
		/// Создает окно Dialog-Box
		/// </summary>
		private const int WS_EX_DLGMODALFRAME = 0x0001;

		/// <summary>
		/// Создает тонкую рамку(Без надписи и т.д.).
		/// </summary>
		private const int WS_DLGFRAME = 0x400000;

		#endregion

		#region Native Methods

		/// <summary>
		/// Берет настройки окна.
		/// </summary>
		/// <param name="hwnd">Указатель на окно.</param>
		/// <param name="index">Параметр по настроек, которые мы хотим взять.</param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		private static extern int GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// Меняет настройки окна.
        /// </summary>
        /// <param name="hwnd">Указатель на окно.</param>
        /// <param name="index">Параметр по настроек, которые мы хотим взять.</param>
        /// <param name="newStyle">Значение, которое мы хотим поставить вместо старого</param>
        /// <returns></returns>
		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        /// <summary>
        /// Возможность изменять настройки окна.
        /// </summary>
        /// <param name="hwnd">Указатель на окно.</param>
        /// <param name="hwndInsertAfter"></param>
        /// <param name="x">Сдвиг окна по оси X.</param>
        /// <param name="y">Сдвиг окна по оси Y.</param>
        /// <param name="width">Ширина окна.</param>
        /// <param name="height">Высота окна.</param>
        /// <param name="flags">Маски, которые мы хотим прировнять.</param>
        /// <returns>Резултат выполнения операции.</returns>
		[DllImport("user32.dll")]
		private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        /// <summary>
        /// Отправляет сообщение в окно.
        /// </summary>
        /// <param name="hwnd">Указатель на окно.</param>
        /// <param name="msg">Название сообщения.</param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

		#endregion

		#region Methods

		/// <summary>
		/// Убирает иконку с окна.
		/// </summary>
		/// <param name="window">Окно, у которого убираем иконку.</param>
		public static void RemoveIcon(Window window)
		{
			// Get this window's handle
			IntPtr hwnd = new WindowInteropHelper(window).Handle;

			// Change the extended window style to not show a window icon
			int extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
			// WindowInteropHelper.Handle is IntPtr.Zero until the window's HWND exists, so call
			// this from SourceInitialized or later. The dialog-modal-frame extended style is what
			// removes the caption icon. Without the SetWindowPos call below, the frame keeps its
			// old look until Windows next redraws it.
			SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_DLGMODALFRAME);

			// Update the window's non-client area to reflect the changes
			SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
		}

        /// <summary>
        /// Убирает кнопку закрытия окна.
        /// </summary>
        /// <param name="window">Окно, у которого убираем кнопку закрытия.</param>
		public static void RemoveCloseButton(Window window)
		{
			// Get this window's handle
			IntPtr hwnd = new WindowInteropHelper(window).Handle;

			// Change the window style to hide the system menu
		    int newStyle = GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU;
			// Clearing WS_SYSMENU removes the whole system menu. The caption then shows no close
			// button and no minimize or maximize buttons either.
			SetWindowLong(hwnd, GWL_STYLE, newStyle);

			// Update the window's non-client area to reflect the changes
			SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
		}

		/// <summary>
		/// Убирает границы окна.
		/// </summary>
		/// <param name="window">Окно, у которого убираем границы.</param>
		public static void RemoveBorders(Window window)
		{
			// Get this window's handle
			IntPtr hwnd = new WindowInteropHelper(window).Handle;

			// Change the window style to remove the dialog frame
		    int newStyle = GetWindowLong(hwnd, GWL_STYLE) & ~WS_DLGFRAME;
			// Only the dialog-frame bit is cleared; all other style bits keep their current
			// values.
			SetWindowLong(hwnd, GWL_STYLE, newStyle);

			// Update the window's non-client area to reflect the changes
			SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);

			// This asks WPF to re-render the window's content.
			window.InvalidateVisual();
		}

		#endregion
	}
}
