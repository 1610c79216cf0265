/*
 * Loads a stored password and security configuration into bindable numbers and labelled check
 * boxes for editing, and writes the edited values back on save. The constructor stores the
 * configuration and the controller, then InitUi builds the decorators and seeds each control,
 * using fixed defaults when the configuration is null. SavePasswordConfiguration first calls
 * NotifyOnChange, which compares the still-unchanged configuration with the control values and
 * adds one audit event per difference. It then copies every control value into the same
 * configuration object and hands it to the system configuration controller, returning that call's
 * result. The indexer supplies per-property validation text through IDataErrorInfo.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Controllers;
using Torratra.Compliance;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Resources;
using Torratra.DataTypes;
using Torratra.Helpers;
using WpfComponents.BaseWpfDecorators;

namespace ComplianceWpf.ViewModels
{
	/// <summary>
	/// View Model for the Password Configuration
	/// </summary>
	public class PasswordConfigurationViewModel : ViewModelBase, IDataErrorInfo
	{
		#region Private variables

		/// <summary>
		/// InitUi reads this object once, and SavePasswordConfiguration later changes it in place.
		/// Until that write-back, it holds the previously stored values that NotifyOnChange
		/// compares against.
		/// </summary>
		private PasswordConfiguration _passwordConfiguration;

		/// <summary>
		/// These hold whole units: the logoff time in minutes and the expiration in days. They
		/// become TimeSpan values only on save.
		/// </summary>
		private int _passwordLength;
		private int _passwordExpiration;
		private int _automaticLogoffTime;

		/// <summary>
		/// Receives the updated configuration at the end of SavePasswordConfiguration, and its
		/// boolean result is what that method returns.
		/// </summary>
		private readonly SystemConfigurationController _systemConfigurationController;

		private WpfTextDecorator _passwordLengthDecorator;
		private WpfCheckBoxWithLabelDecorator _specialCharactersDecorator;
		private WpfCheckBoxWithLabelDecorator _passwordExpirationDecorator;
		private WpfCheckBoxWithLabelDecorator _saveCommentRequired;
		private WpfTextDecorator _expirationLabel;
		private WpfTextDecorator _logoffTimeLabel;
		private WpfCheckBoxWithLabelDecorator _automaticLogoffDecorator;

		private int _loginAttempts;
		private WpfTextDecorator _loginAttemptLengthDecorator;

		#endregion

		/// <summary>
		/// Creates an instance of an PasswordConfigurationViewModel
		/// </summary>
		/// <param name="systemConfigurationController">The system configuration controller</param>
		/// <param name="passwordConfiguration">The password configuration</param>
		public PasswordConfigurationViewModel(SystemConfigurationController systemConfigurationController, PasswordConfiguration passwordConfiguration)
		{
			_systemConfigurationController = systemConfigurationController;
			_passwordConfiguration = passwordConfiguration;

			// The configuration field must be assigned before this call, because InitUi reads it
			// to seed every control.
			InitUi();
		}

		#region Private Properties

		/// <summary>
		/// Looked up through the singleton on every access rather than cached, so events go to
		/// whatever event controller the singleton holds at save time.
		/// </summary>
		private EventController _eventController => ComplianceController.Singleton().EventController;

		#endregion

		#region Public Properties

		/// <summary>
		/// The password length
		/// </summary>
		public int PasswordLength
		{
			get { return _passwordLength; }
			set
			{
				_passwordLength = value;
				// The string passed must match the property name exactly, or bindings to this
				// property will not refresh.
				OnPropertyChanged("PasswordLength");
			}
		}

		/// <summary>
		/// The number of login attempts
		/// </summary>
		public int LoginAttempts
		{
			get { return _loginAttempts; }
			set
			{
				_loginAttempts = value;
				OnPropertyChanged("LoginAttempts");
			}
		}

		/// <summary>
		/// The password expiration in days
		/// </summary>
		public int PasswordExpiration
		{
			get { return _passwordExpiration; }
			set
			{
				_passwordExpiration = value;
				OnPropertyChanged("PasswordExpiration");
			}
		}

		/// <summary>
		/// The decorator for the expiration password
		/// </summary>
		public WpfCheckBoxWithLabelDecorator PasswordExpirationDecorator
		{
			get { return _passwordExpirationDecorator; }
			set
			{
				_passwordExpirationDecorator = value;
				OnPropertyChanged("PasswordExpirationDecorator");
			}
		}

		/// <summary>
		/// The decorator for the password length
		/// </summary>
		public WpfTextDecorator PasswordLengthDecorator
		{
			get { return _passwordLengthDecorator; }
			set
			{
				_passwordLengthDecorator = value;
				OnPropertyChanged("PasswordLengthDecorator");
			}
		}

		/// <summary>
		/// The decorator for the login attempt length
		/// </summary>
		public WpfTextDecorator LoginAttemptLengthDecorator
		{
			get { return _loginAttemptLengthDecorator; }
			set
			{
				_loginAttemptLengthDecorator = value;
				OnPropertyChanged("LoginAttemptLengthDecorator");
			}
		}

		/// <summary>
		/// The decorator for the require special character decorator
		/// </summary>
		public WpfCheckBoxWithLabelDecorator SpecialCharactersDecorator
		{
			get { return _specialCharactersDecorator; }
			set
			{
				_specialCharactersDecorator = value;
				OnPropertyChanged("SpecialCharactersDecorator");
			}
		}

		/// <summary>
		/// The decorator for the "expiration Label" and the "days" label
		/// </summary>
		public WpfTextDecorator ExpirationLabel
		{
			get { return _expirationLabel; }
			set
			{
				_expirationLabel = value;
				OnPropertyChanged("ExpirationLabel");
			}
		}

		/// <summary>
		/// The decorator for the logoff time Label and the "minutes" label
		/// </summary>
		public WpfTextDecorator LogoffTimeLabel
		{
			get { return _logoffTimeLabel; }
			set
			{
				_logoffTimeLabel = value;
				OnPropertyChanged("LogoffTimeLabel");
			}
		}

		/// <summary>
		/// The decorator for the automatic logoff
		/// </summary>
		public WpfCheckBoxWithLabelDecorator AutomaticLogoffDecorator
		{
			get { return _automaticLogoffDecorator; }
			set
			{
				_automaticLogoffDecorator = value;
				OnPropertyChanged("AutomaticLogoffDecorator");
			}
		}

		/// <summary>
		/// The automatic logoff time in minutes
		/// </summary>
		public int AutomaticLogoffTime
		{
			get { return _automaticLogoffTime; }
			set
			{
				_automaticLogoffTime = value;
				OnPropertyChanged("AutomaticLogoffTime");
			}
		}

		/// <summary>
		/// The decorator for the save comment required
		/// </summary>
		public WpfCheckBoxWithLabelDecorator SaveCommentDecorator
		{
			// The backing field is named differently, but the notification uses the property name
			// SaveCommentDecorator, which is what bindings listen for.
			get { return _saveCommentRequired; }
			set
			{
				_saveCommentRequired = value;
				OnPropertyChanged("SaveCommentDecorator");
			}
		}

		/// <summary>
		/// Check box if time has passed since we have calibrated the device, then you must do it
		/// </summary>
		public WpfCheckBoxWithLabelDecorator EnforceCalCheckBox { get; set; }

		/// <summary>
		/// The amount of time to force device if haven't calibrated
		/// </summary>
		public int ForcedCalTime { get; set; }

		/// <summary>
		/// These auto-properties, like EnforceCalCheckBox and ForcedCalTime, raise no change
		/// notification. InitUi assigns them once, and SavePasswordConfiguration reads their state
		/// back.
		/// </summary>
		public WpfCheckBoxWithLabelDecorator AdminOnlyDeleteDecorator { get; set; }
		/// <summary>
		/// Its checked state maps to SyncOnlySignedOps, and NotifyOnChange logs it when it differs
		/// from the stored flag.
		/// </summary>
		public WpfCheckBoxWithLabelDecorator SyncOnlySignedOp { get; set; }

		/// <summary>
		/// Unneeded
		/// </summary>
		public string Error => string.Empty;

		/// <summary>
		/// Property information
		/// </summary>
		/// <param name="propertyName">The name of the property</param>
		/// <returns>Error message</returns>
		public string this[string propertyName]
		{
			// An empty result means no error for the named property. Only four numeric property
			// names are checked, and any other name falls through to an empty string.
			get
			{
				var result = string.Empty;
				if (propertyName == "PasswordExpiration")
				{
					if (string.IsNullOrEmpty(PasswordExpiration.ToString()))
					{
						result = ComplianceWpfStrings.OUT_OF_RANGE;
					}
				}
				if (propertyName == "LoginAttempts")
				{
					if (string.IsNullOrEmpty(LoginAttempts.ToString()))
					{
						result = ComplianceWpfStrings.OUT_OF_RANGE;
					}
				}
				if (propertyName == "PasswordLength")
				{
					if (string.IsNullOrEmpty(PasswordLength.ToString()))
					{
						result = ComplianceWpfStrings.OUT_OF_RANGE;
					}
				}
				if (propertyName == "AutomaticLogoffTime")
				{
					if (string.IsNullOrEmpty(AutomaticLogoffTime.ToString()))
					{
						result = ComplianceWpfStrings.OUT_OF_RANGE;
					}
				}
				// The checks are separate ifs on distinct names, so at most one of them can set
				// the result.
				return result;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Set up the wpf components
		/// </summary>
		private void InitUi()
		{
			// Each decorator is assigned through its property so PropertyChanged fires for it. The
			// nested initializers below set Text on the TextDecorator instance the check box
			// decorator already holds, so that inner object must exist once construction finishes.
			LogoffTimeLabel = new WpfTextDecorator { Text = ComplianceWpfStrings.Minutes, FontWeight = System.Windows.FontWeights.Normal };
			ExpirationLabel = new WpfTextDecorator { Text = ComplianceWpfStrings.Days, FontWeight = System.Windows.FontWeights.Normal };
			PasswordLengthDecorator = new WpfTextDecorator { Text = ComplianceWpfStrings.PasswordLength, FontWeight = System.Windows.FontWeights.Normal };
			LoginAttemptLengthDecorator = new WpfTextDecorator { Text = ComplianceWpfStrings.LoginAttempts, FontWeight = System.Windows.FontWeights.Normal };
			AutomaticLogoffDecorator = new WpfCheckBoxWithLabelDecorator { TextDecorator = { Text = ComplianceWpfStrings.AutomaticLogoff, FontWeight = System.Windows.FontWeights.Normal } };
			SpecialCharactersDecorator = new WpfCheckBoxWithLabelDecorator { TextDecorator = { Text = ComplianceWpfStrings.SpecialCharacterRequired, FontWeight = System.Windows.FontWeights.Normal } };
			PasswordExpirationDecorator = new WpfCheckBoxWithLabelDecorator { TextDecorator = { Text = ComplianceWpfStrings.PasswordExpires, FontWeight = System.Windows.FontWeights.Normal } };
			SaveCommentDecorator = new WpfCheckBoxWithLabelDecorator { TextDecorator = { Text = ComplianceWpfStrings.SaveCommentRequired, FontWeight = System.Windows.FontWeights.Normal } };
			// These three decorators keep their default font weight, unlike the ones above that
			// set Normal explicitly.
			EnforceCalCheckBox = new WpfCheckBoxWithLabelDecorator { TextDecorator = { Text = ComplianceWpfStrings.ForceDeviceCal } };
			AdminOnlyDeleteDecorator = new WpfCheckBoxWithLabelDecorator { TextDecorator = { Text = ComplianceWpfStrings.AdminOnlyArchive } };
			SyncOnlySignedOp = new WpfCheckBoxWithLabelDecorator{TextDecorator = { Text = ComplianceWpfStrings.SyncOnlySignedOps }};

			// Every value falls back when the configuration is null: automatic logoff off at 10
			// minutes, length 6, 3 login attempts, expiration off at 365 days, a forced
			// calibration time of 12, and all other flags off.
			AutomaticLogoffDecorator.CheckBoxDecorator.IsChecked = _passwordConfiguration?.AutomaticLogoutEnabled ?? false;
			// The cast drops fractional minutes. For example, a stored span of 10.9 minutes shows
			// as 10, and saving then writes back exactly 10 minutes.
			AutomaticLogoffTime = (int)(_passwordConfiguration?.AutomaticLogoutTime.TotalMinutes ?? 10);
			PasswordLength = _passwordConfiguration?.RequiredPasswordLength ?? 6;
			LoginAttempts = _passwordConfiguration?.LoginAttempts ?? 3;
			// Days is only the whole-day component of the span, so a stored span of 30.5 days
			// displays as 30.
			PasswordExpiration = _passwordConfiguration?.PasswordExpirationTimeSpan.Days ?? 365;
			SpecialCharactersDecorator.CheckBoxDecorator.IsChecked = _passwordConfiguration?.SpecialCharactersEnforced ?? false;
			PasswordExpirationDecorator.CheckBoxDecorator.IsChecked = _passwordConfiguration?.PasswordExpirationEnforced ?? false;
			SaveCommentDecorator.CheckBoxDecorator.IsChecked = _passwordConfiguration?.SaveCommentEnforced ?? false;

			EnforceCalCheckBox.CheckBoxDecorator.IsChecked = _passwordConfiguration?.ForceDeviceCalibration ?? false;
			ForcedCalTime = _passwordConfiguration?.ForceDeviceCalTime ?? 12;

			AdminOnlyDeleteDecorator.CheckBoxDecorator.IsChecked = _passwordConfiguration?.AdminOnlyArchive ?? false;
			SyncOnlySignedOp.CheckBoxDecorator.IsChecked = _passwordConfiguration?.SyncOnlySignedOps ?? false;
		}

		/// <summary>
		/// Save the password configuration
		/// </summary>
		/// <returns>The result of storing the configuration</returns>
		public bool SavePasswordConfiguration()
		{
			// NotifyOnChange must run before the assignments below. It compares the stored values
			// with the control values, and after the write-back no comparison would find a
			// difference.
			NotifyOnChange();
			// The day and minute counts are turned back into TimeSpan values here, the reverse of
			// the whole-unit reads in InitUi.
			_passwordConfiguration.PasswordExpirationTimeSpan = TimeSpan.FromDays(PasswordExpiration);
			_passwordConfiguration.PasswordExpirationEnforced = PasswordExpirationDecorator.CheckBoxDecorator.IsChecked;
			_passwordConfiguration.SpecialCharactersEnforced = SpecialCharactersDecorator.CheckBoxDecorator.IsChecked;
			_passwordConfiguration.RequiredPasswordLength = PasswordLength;
			_passwordConfiguration.AutomaticLogoutEnabled = AutomaticLogoffDecorator.CheckBoxDecorator.IsChecked;
			_passwordConfiguration.AutomaticLogoutTime = TimeSpan.FromMinutes(AutomaticLogoffTime);
			_passwordConfiguration.LoginAttempts = LoginAttempts;
			_passwordConfiguration.SaveCommentEnforced = SaveCommentDecorator.CheckBoxDecorator.IsChecked;

			_passwordConfiguration.ForceDeviceCalibration = EnforceCalCheckBox.CheckBoxDecorator.IsChecked;
			_passwordConfiguration.ForceDeviceCalTime = ForcedCalTime;

			_passwordConfiguration.AdminOnlyArchive = AdminOnlyDeleteDecorator.CheckBoxDecorator.IsChecked;

			_passwordConfiguration.SyncOnlySignedOps = SyncOnlySignedOp.CheckBoxDecorator.IsChecked;
			// The configuration object passed here has already been changed, so the in-memory
			// configuration holds the new values whatever result the controller returns.
			return _systemConfigurationController.SetPasswordConfiguration(_passwordConfiguration);
		}

		/// <summary>
		/// Notify event controller if the contolls have changed
		/// </summary>
		private void NotifyOnChange()
		{
			// XOR of two bools is true exactly when they differ, so this block runs when the
			// enforced flag flipped or the day count changed. For example, stored 365 days and UI
			// 90 days, both enforced, gives the enforced message formatted with 90 and then 365.
			if ((_passwordConfiguration.PasswordExpirationEnforced ^ PasswordExpirationDecorator.CheckBoxDecorator.IsChecked) ||
			    _passwordConfiguration.PasswordExpirationTimeSpan != TimeSpan.FromDays(PasswordExpiration))
			{
				// When the box ends unchecked, the unenforced message is logged. This includes the
				// case where only the day count changed while the box stayed unchecked.
				if (PasswordExpirationDecorator.CheckBoxDecorator.IsChecked == false)
					_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", DataTypesStrings.COMPLIANCE_PASSWORD_REQUIREMENTS_EXPIRATION_UNENFORCED));
				else
					_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", string.Format(DataTypesStrings.COMPLIANCE_PASSWORD_REQUIREMENTS_EXPIRATION_ENFORCED, TimeSpan.FromDays(PasswordExpiration).TotalDays, _passwordConfiguration.PasswordExpirationTimeSpan.TotalDays)));
			}
			// Special characters and save comment carry no separate value, so only a flip of the
			// flag is logged, with the message chosen by the new checked state.
			if (_passwordConfiguration.SpecialCharactersEnforced ^ SpecialCharactersDecorator.CheckBoxDecorator.IsChecked)
			{
				if (SpecialCharactersDecorator.CheckBoxDecorator.IsChecked == false)
					_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", DataTypesStrings.COMPLIANCE_PASSWORD_REQUIREMENTS_SPECIALCHARACTERS_UNENFORCED));
				else
					_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", $"{DataTypesStrings.COMPLIANCE_PASSWORD_REQUIREMENTS_SPECIALCHARACTERS_ENFORCED}"));
			}
			// This change is recorded under the SaveCommentChanged action, while the other
			// settings here use PasswordChanged.
			if (_passwordConfiguration.SaveCommentEnforced ^ SaveCommentDecorator.CheckBoxDecorator.IsChecked)
			{
				if (SaveCommentDecorator.CheckBoxDecorator.IsChecked == false)
					_eventController.Add(new DbEvents(EventType.System, EventAction.SaveCommentChanged, ComplianceController.Singleton().CurrentUser.UserName, "", DataTypesStrings.SaveRequirementDisabled));
				else
					_eventController.Add(new DbEvents(EventType.System, EventAction.SaveCommentChanged, ComplianceController.Singleton().CurrentUser.UserName, "", $"{DataTypesStrings.SaveRequirementEnabled}"));
			}
			// The format arguments are the new length first, then the stored one. For example,
			// changing 6 to 8 passes 8 and then 6.
			if (_passwordConfiguration.RequiredPasswordLength != PasswordLength)
			{
				_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", string.Format(DataTypesStrings.COMPLIANCE_PASSWORD_REQUIREMENTS_PASSWORDLENGTHCHANGED, PasswordLength, _passwordConfiguration.RequiredPasswordLength)));
			}
			// The arguments follow the same order as the length message: the new attempt count,
			// then the stored one.
			if (_passwordConfiguration.LoginAttempts != LoginAttempts)
			{
				_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", string.Format(DataTypesStrings.COMPLIANCE_PASSWORD_REQUIREMENTS_LOGINEVENTSCHANGED, LoginAttempts, _passwordConfiguration.LoginAttempts)));
			}
			// When the box is checked, one save can log two events. For example, stored off at 10
			// minutes and UI on at 15 adds the enforced event and then a time-changed event.
			if ((_passwordConfiguration.AutomaticLogoutEnabled ^ AutomaticLogoffDecorator.CheckBoxDecorator.IsChecked) ||
				_passwordConfiguration.AutomaticLogoutTime != TimeSpan.FromMinutes(AutomaticLogoffTime))
			{
				if (AutomaticLogoffDecorator.CheckBoxDecorator.IsChecked == false)
					_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", DataTypesStrings.COMPLIANCE_PASSWORD_REQUIREMENTS_AUTOMATICLOGOUT_UNENFORCED));
				else
				{
					if (AutomaticLogoffDecorator.CheckBoxDecorator.IsChecked && _passwordConfiguration.AutomaticLogoutEnabled == false)
					{
						_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", DataTypesStrings.COMPLIANCE_PASSWORD_REQUIREMENTS_AUTOMATICLOGOUT_ENFORCED));
					}
					// This compares the int minutes with the stored TotalMinutes double. The
					// message receives the old minutes first and the new ones second, the reverse
					// of the length and attempts messages.
					if (AutomaticLogoffTime != _passwordConfiguration.AutomaticLogoutTime.TotalMinutes)
					{
						_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", string.Format(DataTypesStrings.AutoLogoutTimeChanged, _passwordConfiguration.AutomaticLogoutTime.TotalMinutes, AutomaticLogoffTime)));
					}
				}
			}

			// This follows the logoff block. Unchecked logs only the unenforced message. Checked
			// logs the enforced event if the flag flipped, and a time-changed event, old value
			// first, if the time value differs.
			if ((_passwordConfiguration.ForceDeviceCalibration ^ EnforceCalCheckBox.CheckBoxDecorator.IsChecked) ||
				_passwordConfiguration.ForceDeviceCalTime != ForcedCalTime)
			{
				if (EnforceCalCheckBox.CheckBoxDecorator.IsChecked == false)
					_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", DataTypesStrings.ForcedCalUnenforced));
				else
				{

					if (_passwordConfiguration.ForceDeviceCalibration != EnforceCalCheckBox.CheckBoxDecorator.IsChecked)
					{
						_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", DataTypesStrings.ForcedCalEnforced));
					}
					if (_passwordConfiguration.ForceDeviceCalTime != ForcedCalTime)
					{
						_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "", string.Format(DataTypesStrings.ForcedCalTimeChanged, _passwordConfiguration.ForceDeviceCalTime, ForcedCalTime)));
					}

				}
			}

			// Admin-only archive and signed-ops sync each log a single event when their flag
			// flips, with the message picked by the new checked state.
			if (_passwordConfiguration.AdminOnlyArchive ^ AdminOnlyDeleteDecorator.CheckBoxDecorator.IsChecked)
			{
				_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "",
					AdminOnlyDeleteDecorator.CheckBoxDecorator.IsChecked ? DataTypesStrings.AdminOnlyArchiveEnforced : DataTypesStrings.AdminOnlyArchiveUnEnforced));
			}
			if (_passwordConfiguration.SyncOnlySignedOps ^ SyncOnlySignedOp.CheckBoxDecorator.IsChecked)
			{
				_eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, ComplianceController.Singleton().CurrentUser.UserName, "",
					SyncOnlySignedOp.CheckBoxDecorator.IsChecked ? DataTypesStrings.SyncOnlySignedOpsEnforced : DataTypesStrings.SyncOnlySignedOpsUnEnforced));
			}
		}

		#endregion
	}
}
