/*
 * Backs a signature dialog that collects credentials, a reason and a comment for signing or
 * withdrawing signatures. The level passed in picks the title and the reason list: level 0 means
 * withdrawal, levels 1 and 2 are signature levels. The caller reads isApply after the window
 * closes to learn whether the user confirmed; the sign button sets it, while closing the window or
 * an auto-logout closes the window without setting it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ComplianceWpf.WpfObjects;
using Torratra.Common;
using Torratra.DataTypes.Sample;
using Torratra.Helpers;
using WpfComponents;
using WpfComponents.BaseWpfDecorators;
using Torratra.Compliance.Resources;
using Controllers;
using WpfComponents.UserControls.Login;

namespace ComplianceWpf.ViewModels
{
    public class SignatureViewModel : CredentialViewModelBase
    {
        /// <summary>
        /// Held for derived classes; it is not used here.
        /// </summary>
        protected MessageWindows _messageWindows;
        private string _comment;
        private string _reason;
        /// <summary>
        /// 0 means withdrawal; any other value selects the signing reasons.
        /// </summary>
        protected int _signingLevel;
        private bool _lockLevel;
        private ObservableCollection<string> _reasons;
        public SignatureWindow SignatureWindow;
        private WpfTextDecorator _reasonsLabelDecorator;
        private WpfTextDecorator _commentLabelDecorator;
        private WpfTextBoxDecorator _commentTextBoxDecorator;

        /// <summary>
        /// True only after the sign button was pressed.
        /// </summary>
        public bool isApply;
        public SignatureViewModel(int level, SignatureWindow signatureWindow)
        {
            _signingLevel = level;
            SignatureWindow = signatureWindow;
            // Starts false so that only Apply can mark the dialog as confirmed.
            isApply = false;
            BaseInitialize();

            AutoLogoutListener(ComplianceController.Singleton().UsersController.AutoLogoutEvent);

            // Levels other than 0, 1 and 2 leave WindowTitle unset.
            switch (level)
            {
                case 0:
                    WindowTitle = ComplianceWpfStrings.WithdrawSignatures;
                    break;
                case 1:
                    WindowTitle = ComplianceWpfStrings.SignatureLevelOne;
                    break;
                case 2:
                    WindowTitle = ComplianceWpfStrings.SignatureLevelTwo;
                    break;
            }
        }
        #region Properties
        
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; this.OnPropertyChanged("Comment"); }
        }

        public string Reason
        {
            get { return _reason; }
            set { _reason = value; this.OnPropertyChanged("Reason"); }
        }

        public bool LockLevel
        {
            get { return _lockLevel; }
            set { _lockLevel = value; this.OnPropertyChanged("LockLevel"); }
        }

        public ObservableCollection<string> Reasons
        {
            get { return _reasons; }
            set { _reasons = value; this.OnPropertyChanged("Reasons"); }
        }

        public WpfTextDecorator ReasonsLabelDecorator
        {
            get { return _reasonsLabelDecorator; }
            set { _reasonsLabelDecorator = value; this.OnPropertyChanged("ReasonsLabelDecorator"); }
        }

        public WpfTextDecorator CommentLabelDecorator
        {
            get { return _commentLabelDecorator; }
            set { _commentLabelDecorator = value; this.OnPropertyChanged("CommentLabelDecorator"); }
        }

        public WpfTextBoxDecorator CommentTextBoxDecorator
        {
            get { return _commentTextBoxDecorator; }
            set { _commentTextBoxDecorator = value; this.OnPropertyChanged("CommentTextBoxDecorator"); }
        }

        public RelayCommand<object> WindowClosedCommand { get; set; }
        #endregion

        #region Factories
        internal void BaseInitialize()
        {
            // Turns each enum value into its display string; level 0 lists withdrawal reasons and
            // every other level lists signature reasons.
            Reasons = new ObservableCollection<string>(_signingLevel == 0 ?
                Enum.GetValues(typeof(WithdrawSignatureReasons)).Cast<WithdrawSignatureReasons>().Select(x => x.AsString()) :
                Enum.GetValues(typeof(SignatureReasons)).Cast<SignatureReasons>().Select(x => x.AsString()));

            // Preselects the first reason so Reason is never left empty when the dialog opens.
            Reason = Reasons.First();
            LockLevel = false;
            ButtonContent = ComplianceWpfStrings.Sign;
            ButtonCommand = new RelayCommand<object>(Apply);
            // Window closing routes here and closes without touching isApply, so it counts as a
            // cancel.
            WindowClosedCommand = new Torratra.Helpers.RelayCommand<object>(Close);

            PasswordDecorator = new WpfPasswordWithLabelDecorator
            {
                TextDecorator =
                {
                    Text = ComplianceWpfStrings.Password,
                    FontWeight = FontWeights.Normal
                }
            };

            UserNameDecorator = new WpfTextBoxDecorator
            {
                Watermark = ComplianceWpfStrings.Example_jdoe
            };

            UserNameLabel = new WpfTextDecorator
            {
                Text = ComplianceWpfStrings.UserName,
                FontWeight = FontWeights.Normal
            };

            // Old and confirm password fields exist only for the shared credential layout and are
            // hidden in this dialog.
            OldPasswordDecorator = new WpfPasswordWithLabelDecorator();
            ConfirmPasswordDecorator = new WpfPasswordWithLabelDecorator();
            OldPasswordDecorator.Visibility = Visibility.Hidden;
            ConfirmPasswordDecorator.Visibility = Visibility.Hidden;

            ReasonsLabelDecorator = new WpfTextDecorator
            {
                Text = ComplianceWpfStrings.Reasons,
                FontWeight = FontWeights.Normal
            };

            CommentLabelDecorator = new WpfTextDecorator
            {
                Text = ComplianceWpfStrings.Comment,
                FontWeight = FontWeights.Normal
            };

            CommentTextBoxDecorator = new WpfTextBoxDecorator();
        }
        #endregion
        #region Methods
        private void Apply(object param)
        {
            // Set before closing so the flag is already true when the caller's ShowDialog returns.
            isApply = true;
            SignatureWindow.Close();
        }

        private void Close(object param)
        {
            SignatureWindow.Close();
        }
        private void AutoLogoutListener(ThreadedEvent<System.EventArgs> source)
        {
            // A weak subscription means the long-lived auto-logout event does not keep this view
            // model alive after the window is gone.
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", AutoLogoutHandler);
        }

        private void AutoLogoutHandler(object sender, EventArgs e)
        {
            // Closes the dialog on auto-logout; isApply stays false, so nothing is signed.
            SignatureWindow.Close();
        }
        #endregion
    }
}
