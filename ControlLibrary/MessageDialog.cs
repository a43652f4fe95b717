using System.Windows;

namespace ControlLibrary.Popups.MessageBox
{
    /// <summary>
    /// Each value equals its WPF MessageBoxButton so that Show can cast it directly. A new member
    /// must equal some MessageBoxButton value.
    /// </summary>
    public enum MessageDialogButton
    {
        Ok = MessageBoxButton.OK,
        OkCancel = MessageBoxButton.OKCancel,
        YesNo = MessageBoxButton.YesNo
    }

    /// <summary>
    /// These values do not match MessageBoxResult; Show maps between the two by hand.
    /// </summary>
    public enum MessageDialogResult
    {
        Ok,
        Cancel,
        Yes,
        No
    }

    /// <summary>
    /// The program's modal message boxes. A box closed without a button gives the answer that
    /// stops the caller: No for YesNo, Cancel otherwise.
    /// </summary>
    public static class MessageDialog
    {
        public static MessageDialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageDialogButton.Ok);
        }

        public static MessageDialogResult Show(string text, string caption, MessageDialogButton button)
        {
            return Show(text, caption, button, MessageBoxImage.None);
        }

        public static MessageDialogResult AskQuestion(string text, string caption, MessageDialogButton button)
        {
            return Show(text, caption, button, MessageBoxImage.Question);
        }

        public static MessageDialogResult ShowWarning(string text)
        {
            return Show(text, "Предупреждение", MessageDialogButton.Ok, MessageBoxImage.Warning);
        }

        public static MessageDialogResult ShowInfo(string text)
        {
            return Show(text, "Информация", MessageDialogButton.Ok, MessageBoxImage.Information);
        }

        public static MessageDialogResult ShowError(string text)
        {
            return Show(text, "Ошибка", MessageDialogButton.Ok, MessageBoxImage.Error);
        }

        private static MessageDialogResult Show(string text, string caption, MessageDialogButton button, MessageBoxImage image)
        {
            switch (System.Windows.MessageBox.Show(text, caption, (MessageBoxButton)button, image))
            {
                case MessageBoxResult.OK:
                    return MessageDialogResult.Ok;
                case MessageBoxResult.Yes:
                    return MessageDialogResult.Yes;
                // The default catches Cancel, No and None alike. None cannot come back as an
                // answer the caller did not offer: YesNo gives No, and OkCancel gives Cancel.
                default:
                    return button == MessageDialogButton.YesNo ? MessageDialogResult.No : MessageDialogResult.Cancel;
            }
        }
    }
}
