// Stands in for MahApps.Metro's message dialogs: a WPF message box over the window.
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    public class MetroDialogSettings
    {
        public bool AnimateShow { get; set; }

        public string AffirmativeButtonText { get; set; }
    }

    public static class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var buttons = style == MessageDialogStyle.Affirmative ? MessageBoxButton.OK : MessageBoxButton.OKCancel;
            // This stub blocks until the box is answered and ignores settings, unlike MahApps,
            // which awaits a dialog inside the window.
            var answer = window == null ? MessageBox.Show(message, title, buttons) : MessageBox.Show(window, message, title, buttons);
            return Task.FromResult(answer == MessageBoxResult.Cancel ? MessageDialogResult.Negative : MessageDialogResult.Affirmative);
        }
    }
}
