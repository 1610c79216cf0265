using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace WpfComponents.ApplicationWindows
{
    /// <summary>
    /// Message boxes over the main window.
    /// </summary>
    public class MetroMesssageBox
    {
        /// <summary>
        /// Asks a yes/continue question; true when the user continues.
        /// </summary>
        public async Task<bool> YesContinueBox(string title, string message)
        {
            var answer = await DialogManager.ShowMessageAsync(MainWindow, title, message, MessageDialogStyle.AffirmativeAndNegative);
            return answer == MessageDialogResult.Affirmative;
        }

        public static Task OKBox(string title, string message)
        {
            return DialogManager.ShowMessageAsync(MainWindow, title, message);
        }

        private static MetroWindow MainWindow => Application.Current?.MainWindow as MetroWindow;
    }
}
