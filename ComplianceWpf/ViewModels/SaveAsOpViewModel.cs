/*
 * Reuses the credential dialog as a prompt for a name under which to save: the user-name box stays
 * visible, relabelled as the name field, while the password, confirm and old-password fields are
 * hidden. CreateAndLanuchWindow opens the dialog modally, centred on the main window and hooked to
 * auto-logout and timer reset. CloseWindow closes and forgets it, so it relies on a window already
 * having been created.
 */
using System.Windows;
using Controllers;
using WpfComponents.BaseWpfControls;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.UserControls.Login;
using Torratra.DataTypes;

namespace ComplianceWpf.ViewModels
{
    public class SaveAsOpViewModel : CredentialViewModelBase
    {
        private CredentialWindow _renameWindow;
        readonly Window _mainWindow;

        public SaveAsOpViewModel(Window mainWindow) { 
            _mainWindow = mainWindow;
            // Decorators and captions must exist before the credential window binds to this view
            // model.
            InitUi();
        }
        public void CloseWindow()
        {
            _renameWindow.Close();
            _renameWindow = null;
        }

        public void CreateAndLanuchWindow()
        {
            _renameWindow = new CredentialWindow(this, false) { Height = 120, Owner = _mainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner};
            _renameWindow.AutoLogoutListener(ComplianceController.Singleton().UsersController.AutoLogoutEvent);
            ComplianceController.Singleton().ResetTimerListener(_renameWindow.Event);
            // ShowDialog blocks until the dialog is closed, for example via CloseWindow.
            _renameWindow.ShowDialog();
        }

        private void InitUi()
        {
            UserNameDecorator = new WpfTextBoxDecorator();
            UserNameLabel = new WpfTextDecorator {FontWeight = FontWeights.Normal};
            PasswordDecorator = new WpfPasswordWithLabelDecorator { Visibility = Visibility.Hidden };
            ConfirmPasswordDecorator = new WpfPasswordWithLabelDecorator { Visibility = Visibility.Hidden };
            OldPasswordDecorator = new WpfPasswordWithLabelDecorator { Visibility = Visibility.Hidden };

            WindowTitle = DataTypesStrings.SaveOpAs;
            ButtonContent = DataTypesStrings.Save;

            UserNameLabel.Text = DataTypesStrings.Name;
        }

    }
}
