/*
 * Backs a user administration screen that lists users from the admin controller and reuses one set
 * of input decorators for two modes, creating a user and editing one. Two change notifications
 * from the controller, one held normally and one held weakly, both end in UpdateUserList, which
 * rebuilds Users from AllUsers. CreateUserCommand and EditUserCommand fill or blank the form, lock
 * user selection and point OkayCommand at OkayCreate or OkayEdit. Those handlers validate the
 * input, apply the changes one at a time, and call Cancel only on success; Cancel hides the form,
 * unlocks selection and clears the inputs.
 */
namespace ComplianceWpf.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Security;
    using System.Windows;
    using System.Windows.Media;
    using Torratra.Common;
    using Torratra.Compliance;
    using Torratra.Compliance.ORM.VirtualObjects;
    using Torratra.Compliance.Resources;
    using Torratra.Helpers;
    using WpfComponents.BaseWpfDecorators;

    /// <summary>
    /// View model for the user configuration.
    /// </summary>
    public class UserConfigurationViewModel : ViewModelBase
    {
        private const string Logger = "ComplianceWpf.ViewModels.UserConfigurationViewModel";
        private Controllers.ComplianceController _complianceController;
        private WpfCheckBoxWithLabelDecorator _disableUser;
        private WpfTextBoxDecorator _fullNameTextBox;
        private WpfTextBoxDecorator _userNameTextBox;
        private WpfTextDecorator _fullNameLabel;
        private WpfTextDecorator _userNameLabel;
        private WpfPasswordWithLabelDecorator _oldPasswordDecorator;
        private WpfPasswordWithLabelDecorator _passwordDecorator;
        private WpfPasswordWithLabelDecorator _confirmPasswordDecorator;
        private WpfTextDecorator _userInfoLabelTextDecorator;
        private WpfTextDecorator _groupLabel;
        private WpfTextDecorator _invalidEntryLabel;
        private WpfTextDecorator _databaseConnectionLabel;
        /// <summary>
        /// Set through the property; the setter also decides whether the disable check box is
        /// enabled and refreshes EditUserEnabled.
        /// </summary>
        private User _selectedUser;
        /// <summary>
        /// Used both as a UserGroups value (cast to and from the enum, compared with GroupId,
        /// passed to ChangeUserGroup) and as the group combo box's value next to UserGroupsList.
        /// </summary>
        private int _selectedGroupIndex;
        private Visibility _userInformationVisibility;
        private Visibility _userConfigurationVisibility;
        /// <summary>
        /// False while the create or edit form is open; CreateUserEnabled and EditUserEnabled both
        /// depend on it.
        /// </summary>
        private bool _enableUserSelection;
        private bool _groupComboBoxEnabled;
        /// <summary>
        /// Reassigned by each mode switch, so the one OK button runs OkayCreate or OkayEdit
        /// depending on which mode was entered last; it is null until then.
        /// </summary>
        private RelayCommand<object> _okayCommand;
        private ObservableCollection<string> _userGroupsList;
        private ObservableCollection<User> _users;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="complianceController">The component compliance controller.</param>
        public UserConfigurationViewModel(Controllers.ComplianceController complianceController)
        {
            this._complianceController = complianceController;

            // A null controller is accepted. In that case nothing is subscribed,
            // AdminControllerActive stays false, both create and edit stay unavailable, and the
            // user list stays empty.
            if (this._complianceController != null)
            {
                // This is an ordinary event subscription, so Admin holds a reference to this view
                // model for as long as the handler stays attached.
                this._complianceController.UsersController.Admin.OnUserListChanged += this.UpdateUserList;
                // The same refresh is also wired to the controller's UserListChanged through a
                // weak event, so that source does not keep this view model alive.
                this.UserListChangedListner(this._complianceController.UsersController.UserListChanged);
            }

            // Within this class, Users is filled only by UpdateUserList, which runs only when one
            // of the two change notifications fires.
            this.Users = new ObservableCollection<User>();
            // Must run before anything sets SelectedUser, because that setter dereferences
            // DisableUser, which is created here.
            this.InitializeUi();
            this.InitializeRelayCommands();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [group combo box enabled].
        /// </summary>
        /// <value><c>true</c> if [group combo box enabled]; otherwise, <c>false</c>.</value>
        public bool GroupComboBoxEnabled
        {
            get
            {
                return this._groupComboBoxEnabled;
            }

            set
            {
                this._groupComboBoxEnabled = value;
                this.OnPropertyChanged(nameof(this.GroupComboBoxEnabled));
            }
        }

        /// <summary>
        /// Gets or sets the disable user.
        /// </summary>
        /// <value>
        /// The disable user.
        /// </value>
        public WpfCheckBoxWithLabelDecorator DisableUser
        {
            get
            {
                return this._disableUser;
            }

            set
            {
                this._disableUser = value;
                this.OnPropertyChanged(nameof(this.DisableUser));
            }
        }

        /// <summary>
        /// Gets or sets the user information label text decorator.
        /// </summary>
        /// <value>The user information label text decorator.</value>
        public WpfTextDecorator UserInfoLabelTextDecorator
        {
            get
            {
                return this._userInfoLabelTextDecorator;
            }

            set
            {
                this._userInfoLabelTextDecorator = value;
                this.OnPropertyChanged(nameof(this.UserInfoLabelTextDecorator));
            }
        }

        /// <summary>
        /// Gets or sets the invalid entry label.
        /// </summary>
        /// <value>The invalid entry label.</value>
        public WpfTextDecorator InvalidEntryLabel
        {
            get
            {
                return this._invalidEntryLabel;
            }

            set
            {
                this._invalidEntryLabel = value;
                this.OnPropertyChanged(nameof(this.InvalidEntryLabel));
            }
        }

        /// <summary>
        /// Gets or sets the group label.
        /// </summary>
        /// <value>The group label.</value>
        public WpfTextDecorator GroupLabel
        {
            get
            {
                return this._groupLabel;
            }

            set
            {
                this._groupLabel = value;
                this.OnPropertyChanged(nameof(this.GroupLabel));
            }
        }

        /// <summary>
        /// Gets or sets the full name label.
        /// </summary>
        /// <value>The full name label.</value>
        public WpfTextDecorator FullNameLabel
        {
            get
            {
                return this._fullNameLabel;
            }

            set
            {
                this._fullNameLabel = value;
                this.OnPropertyChanged(nameof(this.FullNameLabel));
            }
        }

        /// <summary>
        /// Gets or sets the full name text box.
        /// </summary>
        /// <value>The full name text box.</value>
        public WpfTextBoxDecorator FullNameTextBox
        {
            get
            {
                return this._fullNameTextBox;
            }

            set
            {
                this._fullNameTextBox = value;
                this.OnPropertyChanged(nameof(this.FullNameTextBox));
            }
        }

        /// <summary>
        /// Gets or sets the user name label.
        /// </summary>
        /// <value>The user name label.</value>
        public WpfTextDecorator UserNameLabel
        {
            get
            {
                return this._userNameLabel;
            }

            set
            {
                this._userNameLabel = value;
                this.OnPropertyChanged(nameof(this.UserNameLabel));
            }
        }

        /// <summary>
        /// Gets or sets the user name text box.
        /// </summary>
        /// <value>The user name text box.</value>
        public WpfTextBoxDecorator UserNameTextBox
        {
            get
            {
                return this._userNameTextBox;
            }

            set
            {
                this._userNameTextBox = value;
                this.OnPropertyChanged(nameof(this.UserNameTextBox));
            }
        }

        /// <summary>
        /// Gets or sets the password decorator.
        /// </summary>
        /// <value>The password decorator.</value>
        public WpfPasswordWithLabelDecorator PasswordDecorator
        {
            get
            {
                return this._passwordDecorator;
            }

            set
            {
                this._passwordDecorator = value;
                this.OnPropertyChanged(nameof(this.PasswordDecorator));
            }
        }

        /// <summary>
        /// Gets or sets the confirm password decorator.
        /// </summary>
        /// <value>The confirm password decorator.</value>
        public WpfPasswordWithLabelDecorator ConfirmPasswordDecorator
        {
            get
            {
                return this._confirmPasswordDecorator;
            }

            set
            {
                this._confirmPasswordDecorator = value;
                this.OnPropertyChanged(nameof(this.ConfirmPasswordDecorator));
            }
        }

        /// <summary>
        /// Gets or sets the old password decorator.
        /// </summary>
        /// <value>The old password decorator.</value>
        public WpfPasswordWithLabelDecorator OldPasswordDecorator
        {
            get
            {
                return this._oldPasswordDecorator;
            }

            set
            {
                this._oldPasswordDecorator = value;
                this.OnPropertyChanged(nameof(this.OldPasswordDecorator));
            }
        }

        /// <summary>
        /// Gets or sets the database connection label.
        /// </summary>
        /// <value>The database connection label.</value>
        public WpfTextDecorator DatabaseConnectionLabel
        {
            get
            {
                return this._databaseConnectionLabel;
            }

            set
            {
                this._databaseConnectionLabel = value;
                this.OnPropertyChanged(nameof(this.DatabaseConnectionLabel));
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the UserInformation.
        /// </summary>
        /// <value>
        /// The user information visibility.
        /// </value>
        public Visibility UserInformationVisibility
        {
            get
            {
                return this._userInformationVisibility;
            }

            set
            {
                this._userInformationVisibility = value;
                this.OnPropertyChanged(nameof(this.UserInformationVisibility));
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the UserConfiguration.
        /// </summary>
        /// <value>
        /// The user configuration visibility.
        /// </value>
        public Visibility UserConfigurationVisibility
        {
            get
            {
                return this._userConfigurationVisibility;
            }

            set
            {
                this._userConfigurationVisibility = value;
                this.OnPropertyChanged(nameof(this.UserConfigurationVisibility));
            }
        }

        /// <summary>
        /// Gets or sets the list of current users.
        /// </summary>
        /// <value>The list of current users.</value>
        public ObservableCollection<User> Users
        {
            get
            {
                return this._users;
            }

            set
            {
                this._users = value;
                this.OnPropertyChanged(nameof(this.Users));
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected group.
        /// </summary>
        /// <value>The index of the selected group.</value>
        public int SelectedGroupIndex
        {
            get
            {
                return this._selectedGroupIndex;
            }

            set
            {
                this._selectedGroupIndex = value;
                this.OnPropertyChanged(nameof(this.SelectedGroupIndex));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user selection is enabled.
        /// </summary>
        /// <value><c>true</c> if [enable user selection]; otherwise, <c>false</c>.</value>
        public bool EnableUserSelection
        {
            get
            {
                return this._enableUserSelection;
            }

            set
            {
                this._enableUserSelection = value;
                this.OnPropertyChanged(nameof(this.EnableUserSelection));
                // CreateUserEnabled and EditUserEnabled have no setters, so the views bound to
                // them are told to re-read them whenever this flag changes.
                this.OnNamedPropertyChanged(nameof(this.CreateUserEnabled));
                this.OnNamedPropertyChanged(nameof(this.EditUserEnabled));
            }
        }

        /// <summary>
        /// Gets or sets the selected user.
        /// </summary>
        /// <value>The selected user.</value>
        public User SelectedUser
        {
            get
            {
                return this._selectedUser;
            }

            set
            {
                this._selectedUser = value;
                this.OnPropertyChanged(nameof(this.SelectedUser));
                // The disable check box is disabled only when the selected user's name is exactly
                // "admin" (the comparison is case-sensitive); with no selection it stays enabled.
                this.DisableUser.CheckBoxDecorator.Enabled = this._selectedUser == null || !(this._selectedUser.UserName == "admin");
                // EditUserEnabled depends on SelectedUser not being null, so it is re-announced on
                // every selection change.
                this.OnNamedPropertyChanged(nameof(this.EditUserEnabled));
            }
        }

        /// <summary>
        /// Gets or sets the list of user groups available.
        /// </summary>
        /// <value>The list of user groups available.</value>
        public ObservableCollection<string> UserGroupsList
        {
            get
            {
                return this._userGroupsList;
            }

            set
            {
                this._userGroupsList = value;
                this.OnPropertyChanged(nameof(this.UserGroupsList));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is create user enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is create user enabled; otherwise, <c>false</c>.</value>
        public bool CreateUserEnabled
        {
            get
            {
                // False when there is no controller, no valid connection or no Admin, or while a
                // form is open.
                return this.AdminControllerActive() && this.EnableUserSelection;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is edit user enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is edit user enabled; otherwise, <c>false</c>.</value>
        public bool EditUserEnabled
        {
            get
            {
                // Same as CreateUserEnabled, plus a user must be selected. UserEditingStateChange
                // depends on this because it reads SelectedUser without checking for null.
                return this.AdminControllerActive() && this.EnableUserSelection && this.SelectedUser != null;
            }
        }

        /// <summary>
        /// Gets or sets the create user command.
        /// </summary>
        /// <value>The create user command.</value>
        public RelayCommand<object> CreateUserCommand { get; set; }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public RelayCommand<object> CancelCommand { get; set; }

        /// <summary>
        /// Gets or sets the okay command.
        /// </summary>
        /// <value>The okay command.</value>
        public RelayCommand<object> OkayCommand
        {
            get
            {
                return this._okayCommand;
            }

            set
            {
                this._okayCommand = value;
                this.OnPropertyChanged(nameof(this.OkayCommand));
            }
        }

        /// <summary>
        /// Gets or sets the user editing command.
        /// </summary>
        /// <value>The editing command.</value>
        public RelayCommand<object> EditUserCommand { get; set; }

        private void InitializeUi()
        {
            // Both panels start collapsed. Only the mode switches show the information panel, and
            // only Cancel hides it again.
            this.UserInformationVisibility = Visibility.Collapsed;
            this.UserConfigurationVisibility = Visibility.Collapsed;
            // Each password field pairs a PasswordBox with its own label decorator. Both halves of
            // the old-password pair are hidden or shown together by the mode switches.
            this.OldPasswordDecorator = new WpfPasswordWithLabelDecorator();
            this.OldPasswordDecorator.TextDecorator = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.OldPassword,
                FontWeight = FontWeights.Normal
            };

            this.PasswordDecorator = new WpfPasswordWithLabelDecorator();
            this.PasswordDecorator.TextDecorator = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.StartPassword,
                FontWeight = FontWeights.Normal
            };

            this.ConfirmPasswordDecorator = new WpfPasswordWithLabelDecorator();
            this.ConfirmPasswordDecorator.TextDecorator = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.ConfirmStartPassword,
                FontWeight = FontWeights.Normal
            };

            // Starts collapsed; within this class the label is only ever collapsed again, in
            // ClearUserInformation.
            this.InvalidEntryLabel = new WpfTextDecorator { Visibility = System.Windows.Visibility.Collapsed };

            this.FullNameLabel = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.FullName,
                FontWeight = FontWeights.Normal
            };

            this.GroupLabel = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.Group,
                FontWeight = FontWeights.Normal
            };

            // ValidateTextFunc lets the decorator check the full name against
            // Rules.ValidateFullName while it is typed, showing InvalidEntry on failure.
            this.FullNameTextBox = new WpfTextBoxDecorator()
            {
                Watermark = ComplianceWpfStrings.Example_JohnDoe,
                ValidateTextFunc = Rules.ValidateFullName,
                ValidateTextMessage = ComplianceWpfStrings.InvalidEntry
            };

            this.UserNameLabel = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.UserName,
                FontWeight = FontWeights.Normal
            };

            // The same rule, Rules.ValidateUserName, is checked again in OkayCreate before the
            // user is created.
            this.UserNameTextBox = new WpfTextBoxDecorator()
            {
                Watermark = ComplianceWpfStrings.Example_jdoe,
                ValidateTextFunc = Rules.ValidateUserName,
                ValidateTextMessage = ComplianceWpfStrings.InvalidEntry
            };

            // Starts as a dark red "disconnected" label; this class never changes it afterwards.
            this.DatabaseConnectionLabel = new WpfTextDecorator
            {
                Text = ComplianceWpfStrings.Disconnected,
                Foreground = Brushes.DarkRed
            };

            this.UserInfoLabelTextDecorator = new WpfTextDecorator()
            {
                FontSize = 12,
                Foreground = Brushes.White,
                FontWeight = FontWeights.Normal
            };

            // The nested initializer sets properties on the TextDecorator that the check-box
            // decorator already holds rather than creating a new one, so that instance must
            // already exist.
            this.DisableUser = new WpfCheckBoxWithLabelDecorator()
            {
                TextDecorator = { Text = ComplianceWpfStrings.DisableUser, FontWeight = FontWeights.Normal }
            };

            // default to guest for group
            this.SelectedGroupIndex = (int)UserGroups.RoutineUser;

            // enable user editing
            this.EnableUserSelection = true;
            // Enum.GetValues returns the values sorted by their underlying numbers. List positions
            // therefore match SelectedGroupIndex only when the UserGroups values run 0, 1, 2 and
            // so on without gaps.
            this.UserGroupsList = new ObservableCollection<string>(Enum.GetValues(typeof(UserGroups)).Cast<UserGroups>().Select(x => x.AsString()));
        }

        private void InitializeRelayCommands()
        {
            // Each command is built with only an execute delegate. OkayCommand is deliberately
            // left unset here and assigned per mode.
            this.CreateUserCommand = new RelayCommand<object>(this.UserCreationStateChange);
            this.CancelCommand = new RelayCommand<object>(this.Cancel);
            this.EditUserCommand = new RelayCommand<object>(this.UserEditingStateChange);
        }

        /// <summary>
        /// Switches the form into create mode. It clears leftover password errors, hides the
        /// old-password pair, blanks the full name, makes both name fields editable, and resets the
        /// group to the default.
        /// </summary>
        private void UserCreationStateChange(object param)
        {
            this.OldPasswordDecorator.ClearErrorState();
            this.PasswordDecorator.ClearErrorState();
            this.ConfirmPasswordDecorator.ClearErrorState();
            this.GroupComboBoxEnabled = true;

            // The OK button must run OkayCreate from now on, until Cancel or the edit switch
            // replaces it.
            this.OkayCommand = new RelayCommand<object>(this.OkayCreate);
            this.OldPasswordDecorator.PasswordBox.Visibility = Visibility.Collapsed;
            this.OldPasswordDecorator.TextDecorator.Visibility = Visibility.Collapsed;
            this.FullNameLabel.Enabled = true;
            this.FullNameTextBox.ClearError();
            this.FullNameTextBox.Enabled = true;
            this.FullNameTextBox.EnableClearTextButton = true;
            // Only the full name is blanked here. Passwords and user name are emptied by
            // ClearUserInformation when the previous form was closed through Cancel.
            this.FullNameTextBox.Text = string.Empty;
            this.UserNameLabel.Enabled = true;
            this.UserNameTextBox.Enabled = true;
            this.UserNameTextBox.EnableClearTextButton = true;
            this.UserNameTextBox.ClearError();
            this.GroupLabel.Enabled = true;
            this.SelectedGroupIndex = (int)UserGroups.RoutineUser; // this is set to the default value of guest because group combo box has to be enabled.
            this.UserInfoLabelTextDecorator.Text = ComplianceWpfStrings.CreateUserInfo;
            this.UserInformationVisibility = Visibility.Visible;
            // Locks user selection and turns off the create and edit availability until Cancel
            // sets this back to true.
            this.EnableUserSelection = false;
            // A new user has nothing to disable. The check box is unticked and hidden, and Cancel
            // shows it again.
            this.DisableUser.CheckBoxDecorator.IsChecked = false;
            this.DisableUser.CheckBoxDecorator.Visibility = Visibility.Collapsed;
            this.DisableUser.TextDecorator.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Switches the form into edit mode for SelectedUser, which must not be null.
        /// EditUserEnabled only allows this command while a user is selected.
        /// </summary>
        private void UserEditingStateChange(object param)
        {
            this.OldPasswordDecorator.ClearErrorState();
            this.PasswordDecorator.ClearErrorState();
            this.ConfirmPasswordDecorator.ClearErrorState();
            this.FullNameTextBox.ClearError();
            this.UserNameTextBox.ClearError();
            this.GroupComboBoxEnabled = true;

            // The OK button now runs OkayEdit.
            this.OkayCommand = new RelayCommand<object>(this.OkayEdit);
            this.OldPasswordDecorator.PasswordBox.Visibility = Visibility.Collapsed;
            this.OldPasswordDecorator.TextDecorator.Visibility = Visibility.Collapsed;
            this.FullNameLabel.Enabled = true;
            this.FullNameTextBox.Text = this.SelectedUser.FullName;
            this.FullNameTextBox.Enabled = true;
            this.FullNameTextBox.EnableClearTextButton = false;
            // The user name is shown read-only because OkayEdit looks the user up by a key derived
            // from this text. Editing it would target a different account or none.
            this.UserNameTextBox.Text = this.SelectedUser.UserName;
            this.UserNameTextBox.Enabled = false;
            this.UserNameTextBox.EnableClearTextButton = false;
            this.UserNameLabel.Enabled = false;
            this.GroupLabel.Enabled = true;
            this.GroupComboBoxEnabled = true;

            // Preselects the user's own group in the combo box.
            this.SelectedGroupIndex = (int)this.SelectedUser.Group;

            // Only administrator accounts get special handling. Editing another administrator
            // shows the disable option. Editing your own account asks for the old password and
            // locks the group, so you cannot demote or disable yourself here.
            if (this.SelectedGroupIndex == (int)UserGroups.Administrator)
            {
                // The current user and the edited user are matched by user name only.
                if (this._complianceController.CurrentUser.UserName != this.UserNameTextBox.Text)
                {
                    this.DisableUser.CheckBoxDecorator.Visibility = Visibility.Visible;
                    this.DisableUser.TextDecorator.Visibility = Visibility.Visible;
                    this.OldPasswordDecorator.PasswordBox.Visibility = Visibility.Collapsed;
                    this.OldPasswordDecorator.TextDecorator.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.OldPasswordDecorator.PasswordBox.Visibility = Visibility.Visible;
                    this.OldPasswordDecorator.TextDecorator.Visibility = Visibility.Visible;
                    this.GroupLabel.Enabled = false;
                    this.GroupComboBoxEnabled = false;
                    this.DisableUser.CheckBoxDecorator.Visibility = Visibility.Collapsed;
                    this.DisableUser.TextDecorator.Visibility = Visibility.Collapsed;
                }
            }

            // The check box means "disabled", so it holds the inverse of Enabled. For example, an
            // enabled user starts with the box unticked.
            this.DisableUser.CheckBoxDecorator.IsChecked = !this.SelectedUser.Enabled;
            this.UserInfoLabelTextDecorator.Text = ComplianceWpfStrings.EditUserInfo;
            this.UserInformationVisibility = Visibility.Visible;
            this.EnableUserSelection = false;
        }

        /// <summary>
        /// Applies the edits in order: full name, group, password, then enabled state. Each later
        /// step runs only if nothing has failed so far, except the password step as noted below. If
        /// no user matches the name key, the method does nothing and the form stays open.
        /// </summary>
        private void OkayEdit(object param)
        {
            var currentUser = this._complianceController.UsersController.Admin.GetUser(Sha1Key.GuidFromString(this.UserNameTextBox.Text));

            if (currentUser != null)
            {
                var failed = false;
                // A blank full name is rejected with an error. An unchanged full name skips the
                // server call and counts as success.
                if (!string.IsNullOrWhiteSpace(this.FullNameTextBox.Text))
                {
                    if (this.FullNameTextBox.Text != currentUser.FullName)
                    {
                        failed = !this._complianceController.UsersController.Admin.ChangeUserFullName(Sha1Key.GuidFromString(currentUser.UserName), this.FullNameTextBox.Text);
                    }
                }
                else
                {
                    this.FullNameTextBox.UpdateError(true, "Full name required");
                    failed = true;
                }

                // The group is changed only when it differs from the stored GroupId and the
                // account is not the logged-in user's own; that matches the combo box locked in
                // edit mode.
                if (!failed && this.SelectedGroupIndex != currentUser.GroupId && currentUser.UserName != this._complianceController.CurrentUser.UserName)
                {
                    failed = !this._complianceController.UsersController.Admin.ChangeUserGroup(Sha1Key.GuidFromString(currentUser.UserName), this.SelectedGroupIndex);
                }

                /* Password management */
                if ((!failed && this.PasswordDecorator.PasswordBox.SecurePassword.Length > 0) || this.ConfirmPasswordDecorator.PasswordBox.SecurePassword.Length > 0)
                {
                    // get password (will be null if user is not the current user)
                    SecureString oldPasswordText = currentUser.UserName == this._complianceController.CurrentUser.UserName ? this.OldPasswordDecorator.PasswordBox.SecurePassword : null;
                    // ChangePassword signals success with a null or empty string. Any other string
                    // is an error message shown under the confirm-password field. The step runs
                    // when nothing has failed and the new-password box is non-empty, or when the
                    // confirm box is non-empty.
                    var res = this._complianceController.UsersController.ChangePassword(currentUser, this.PasswordDecorator.PasswordBox.SecurePassword, this.ConfirmPasswordDecorator.PasswordBox.SecurePassword, oldPasswordText, true);
                    if (!string.IsNullOrEmpty(res))
                    {
                        failed = true;
                        this.ConfirmPasswordDecorator.SetErrorState(res, Brushes.Red);
                    }
                }

                // Ticked means disabled, so IsChecked equal to Enabled means the box disagrees
                // with the stored state. For example, Enabled true and ticked true sends enabled =
                // false.
                if (!failed && this.DisableUser.CheckBoxDecorator.IsChecked == currentUser.Enabled)
                {
                    failed = !this._complianceController.UsersController.Admin.ChangeUserEnabledState(Sha1Key.GuidFromString(currentUser.UserName), !this.DisableUser.CheckBoxDecorator.IsChecked);
                }

                // The form closes only if every attempted step succeeded. Otherwise it stays open
                // with the inputs and error messages in place.
                if (!failed)
                {
                    this.Cancel(new object());
                }
            }
        }

        /// <summary>
        /// Runs checks in a fixed order and stops at the first failure: the user name is unused,
        /// neither name is blank, the passwords match, the password is accepted, the group is
        /// valid, and the user name fits its rule. Only after all of them passes is the user
        /// created.
        /// </summary>
        private void OkayCreate(object param)
        {
            // Clears any password error left by the previous attempt before re-validating.
            this.ConfirmPasswordDecorator.ClearErrorState();

            // check if username already exists
            var existingUser = this._complianceController.UsersController.Admin.GetUser(Sha1Key.GuidFromString(this.UserNameTextBox.Text));
            if (existingUser == null)
            {
                // check for a valid username and fullname
                if (!string.IsNullOrWhiteSpace(this.UserNameTextBox.Text) && !string.IsNullOrWhiteSpace(this.FullNameTextBox.Text))
                {
                    // check for password and confirm password equality
                    if (Rules.PasswordEquality(this.PasswordDecorator.PasswordBox.SecurePassword, this.ConfirmPasswordDecorator.PasswordBox.SecurePassword))
                    {
                        // valid the password
                        var isError = this._complianceController.UsersController.IsPasswordValid(this.PasswordDecorator.PasswordBox.SecurePassword);
                        // IsPasswordValid returns an error message, and a null or empty result
                        // means the password is acceptable.
                        if (string.IsNullOrEmpty(isError))
                        {
                            // valid the group
                            if (Rules.ValidateGroup(this.SelectedGroupIndex))
                            {
                                // A failing ValidateGroup skips this block and shows no message,
                                // so the form simply stays open.
                                if (Rules.ValidateUserName(this.UserNameTextBox.Text))
                                {
                                    this.UserNameTextBox.ClearError();
                                    this.FullNameTextBox.ClearError();

                                    // create the user
                                    var userTask = this._complianceController.UsersController.Admin.CreateUser(this.UserNameTextBox.Text, this.FullNameTextBox.Text, Sha1Key.GetHash(this.PasswordDecorator.PasswordBox.SecurePassword), this.SelectedGroupIndex);

                                    // When CreateUser returns false, the form stays open and no
                                    // message is set here.
                                    if (userTask)
                                    {
                                        this.Cancel(new object());
                                    }
                                }
                                else
                                {
                                    this.UserNameTextBox.UpdateError(true, ComplianceWpfStrings.InvalidEntry);
                                }
                            }
                        }
                        else
                        {
                            this.ConfirmPasswordDecorator.SetErrorState(isError, Brushes.Red);
                        }
                    }
                    else
                    {
                        this.ConfirmPasswordDecorator.SetErrorState(ComplianceWpfStrings.PasswordsDoNotMatch, Brushes.Red);
                    }
                }
                else
                {
                    // Only one error is shown per attempt. With both fields blank, only the user
                    // name is flagged.
                    if (string.IsNullOrWhiteSpace(this.UserNameTextBox.Text))
                    {
                        this.UserNameTextBox.UpdateError(true, ComplianceWpfStrings.USERNAME_REQUIRED);
                    }
                    else
                    {
                        this.FullNameTextBox.UpdateError(true, "Full name required");
                    }
                }
            }
            else
            {
                // Reached when the key derived from the typed name already maps to an existing
                // user.
                this.UserNameTextBox.UpdateError(true, ComplianceWpfStrings.UserAlreadyExists);
            }
        }

        /// <summary>
        /// Closes either form, after a successful OK or a user cancel. It restores the disable
        /// check box that create mode hid and unlocks selection. OkayCommand and SelectedUser are
        /// left as they were.
        /// </summary>
        private void Cancel(object param)
        {
            this.UserInformationVisibility = Visibility.Collapsed;

            this.DisableUser.CheckBoxDecorator.Visibility = Visibility.Visible;
            this.DisableUser.TextDecorator.Visibility = Visibility.Visible;
            this.EnableUserSelection = true;
            this.ClearUserInformation();
        }

        /// <summary>
        /// Empties every input so the next mode switch starts blank. Error states are not cleared
        /// here; the mode switches clear them.
        /// </summary>
        private void ClearUserInformation()
        {
            this.DisableUser.CheckBoxDecorator.IsChecked = false;
            this.PasswordDecorator.PasswordBox.Clear();
            this.ConfirmPasswordDecorator.PasswordBox.Clear();
            this.OldPasswordDecorator.PasswordBox.Clear();
            this.UserNameTextBox.Text = string.Empty;
            this.FullNameTextBox.Text = string.Empty;
            this.InvalidEntryLabel.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void UpdateUserList(object sender, EventArgs a)
        {
            // Without a connected admin controller, the list is emptied instead of keeping stale
            // entries.
            if (this.AdminControllerActive())
            {
                var userList = this._complianceController.UsersController.Admin.AllUsers();

                // Rebuilds the list from scratch instead of merging, so bound views see a clear
                // followed by one add per user.
                this.Users.Clear();
                foreach (var user in userList)
                {
                    // Each entry from AllUsers is wrapped in a new User filled through Copy, so
                    // the list holds its own User instances.
                    var userClass = new User();
                    userClass.Copy(user);
                    this.Users.Add(userClass);
                }
            }
            else
            {
                this.Users.Clear();
            }
        }

        private bool ComplianceControllerActive()
        {
            // Checks for null first, so HasValidConnection is never read on a missing controller.
            return this._complianceController != null && this._complianceController.HasValidConnection;
        }

        private bool AdminControllerActive()
        {
            // Also requires Admin, because UpdateUserList and the OK handlers call through it.
            return this.ComplianceControllerActive() && this._complianceController.UsersController.Admin != null;
        }

        /// <summary>
        /// Users the list changed listner.
        /// </summary>
        /// <param name="source">The source.</param>
        public void UserListChangedListner(Torratra.Common.ThreadedEvent<EventArgs> source)
        {
            // WeakEventManager finds the event by the name "Event" and holds this handler weakly.
            // Each call adds another handler, so calling this twice with the same source refreshes
            // the list twice per change.
            WeakEventManager<Torratra.Common.ThreadedEvent<EventArgs>, EventArgs>.AddHandler(
                source,
                nameof(Torratra.Common.ThreadedEvent<EventArgs>.Event),
                this.UserListChangedHandler);
        }

        private void UserListChangedHandler(object sender, System.EventArgs e)
        {
            // Sender and arguments are replaced with fresh objects because UpdateUserList ignores
            // both.
            this.UpdateUserList(new object(), new EventArgs());
        }
    }
}
