/*
 * View model that reuses CredentialWindow as a single-name "Save As" prompt. InitUi, run from the
 * constructor, shows the name field and collapses all three password fields before any window
 * exists. CreateAndLanuchWindow builds the dialog owned by the given main window, subscribes it to
 * the auto-logout event, registers its Event with ResetTimerListener, and blocks in ShowDialog.
 */
using System.Windows;
using Controllers;
using Torratra.DataTypes;
using Torratra.DataTypes.Sample;
using WpfComponents.BaseWpfControls;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.UserControls.Login;

namespace WpfComponents.UserControls.Libraries
{
    public class SaveAsLibraryViewModel : CredentialViewModelBase
    {
        private CredentialWindow _renameWindow;
        private readonly Window _mainWindow;

        public SaveAsLibraryViewModel(Window mainWindow)
        {
            _mainWindow = mainWindow;
            InitUi();
        }

        /// <summary>
        /// Works only after CreateAndLanuchWindow has created the window; _renameWindow is null
        /// before that and again after this call.
        /// </summary>
        public void CloseWindow()
        {
            _renameWindow.Close();
            _renameWindow = null;
        }

        public void CreateAndLanuchWindow()
        {
            _renameWindow = new CredentialWindow(this, false)
            {
                Height = 120,
                Owner = _mainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // The subscriptions are made before ShowDialog, because ShowDialog does not return
            // until the window closes.
            _renameWindow.AutoLogoutListener(ComplianceController.Singleton().UsersController.AutoLogoutEvent);
            ComplianceController.Singleton().ResetTimerListener(_renameWindow.Event);
            _renameWindow.ShowDialog();
        }

        private void InitUi()
        {
            UserNameDecorator = new WpfTextBoxDecorator();
            // FontWeights.Normal is set explicitly on the name label.
            UserNameLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal };
            PasswordDecorator = new WpfPasswordWithLabelDecorator { Visibility = Visibility.Collapsed };
            ConfirmPasswordDecorator = new WpfPasswordWithLabelDecorator { Visibility = Visibility.Collapsed };
            OldPasswordDecorator = new WpfPasswordWithLabelDecorator { Visibility = Visibility.Collapsed };
            WindowTitle = DataTypesStrings.SaveAs;
            ButtonContent = DataTypesStrings.Save;
            UserNameLabel.Text = DataTypesStrings.Name;
        }
    }
}
