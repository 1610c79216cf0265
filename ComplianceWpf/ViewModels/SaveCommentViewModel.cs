/*
 * Backs the comment dialog shown before saving or reverting a library, training set, operating
 * procedure or sample. Each constructor stores one item and the owning window, then InitUi fills
 * read-only name and version boxes, picks the titles and creates an empty description box.
 * SaveEnabled works out both the save button state and a hint message from whether the description
 * is empty, and it is re-announced whenever that text changes. Save sets IsSave before closing the
 * window, so the caller can tell a save from any other way of closing, all of which leave IsSave
 * false.
 */
using Torratra.Common;
using Torratra.Helpers;
using System;
using System.Windows;
using WpfComponents.BaseWpfDecorators;

namespace ComplianceWpf.ViewModels
{
	/// <summary>
	/// Created by SaveCommentWindow, which passes itself in so commands and auto-logout can close
	/// it.
	/// </summary>
	public class SaveCommentViewModel : ViewModelBase
	{
		private string _windowTitle;
		private string _metaSectionTitle;
		private string _cantSaveMessage;
		private Torratra.DataTypes.Library.Library _currentLibrary;
		private Torratra.DataTypes.OperatingProcedures.OperatingProcedure _currentOperatingProcedure;
		private Torratra.DataTypes.Sample.Sample _currentSample;
		private WpfObjects.SaveCommentWindow _commentWindow;
		private bool _isNew;
		/// <summary>
		/// Public field read by the caller after the window has closed; only Save sets it to true.
		/// </summary>
		public bool IsSave;

		/// <summary>
		/// The three constructors differ only in which item field they set; InitUi checks the
		/// library first, then the operating procedure, then the sample.
		/// </summary>
		public SaveCommentViewModel(Torratra.DataTypes.Library.Library lib, bool IsNew, WpfObjects.SaveCommentWindow commentWindow)
		{
			_currentLibrary = lib;
			_commentWindow = commentWindow;
			_isNew = IsNew;
			InitUi();
			AutoLogoutListener(Controllers.ComplianceController.Singleton().UsersController.AutoLogoutEvent);
		}

		public SaveCommentViewModel(Torratra.DataTypes.OperatingProcedures.OperatingProcedure op, bool IsNew, WpfObjects.SaveCommentWindow commentWindow)
		{
			_currentOperatingProcedure = op;
			_commentWindow = commentWindow;
			_isNew = IsNew;
			InitUi();
			AutoLogoutListener(Controllers.ComplianceController.Singleton().UsersController.AutoLogoutEvent);
		}

		public SaveCommentViewModel(Torratra.DataTypes.Sample.Sample sample, bool IsNew, WpfObjects.SaveCommentWindow commentWindow)
		{
			_currentSample = sample;
			_commentWindow = commentWindow;
			_isNew = IsNew;
			InitUi();
			AutoLogoutListener(Controllers.ComplianceController.Singleton().UsersController.AutoLogoutEvent);
		}

		public string WindowTitle
		{
			get { return _windowTitle; }
			set
			{
				_windowTitle = value;
				OnPropertyChanged("WindowTitle");
			}
		}

		public string MetaSectionTitle
		{
			get { return _metaSectionTitle; }
			set
			{
				_metaSectionTitle = value;
				OnPropertyChanged("MetaSectionTitle");
			}
		}

		public string CantSaveMessage
		{
			get { return _cantSaveMessage; }
			set
			{
				_cantSaveMessage = value;
				OnPropertyChanged("CantSaveMessage");
			}
		}

		public bool SaveEnabled
		{
			// This getter has a side effect: it also sets CantSaveMessage, so one notification
			// updates both the button and its hint.
			get
			{
				// lets just do them both, we need to update the save button message and its enabled property.
				CantSaveMessage = string.IsNullOrEmpty(((WpfTextDecorator)DescriptionBox).Text) ? Resources.SampleInfoStrings.NeedComment : null;

				// For example, empty text gives the NeedComment message and false, while "fixed
				// typo" clears the message and gives true.
				return CantSaveMessage == null;
			}
		}
		public WpfTextDecorator NameLabel { get; private set; }
		public WpfTextDecorator VersionLabel { get; private set; }
		public WpfTextDecorator DescriptionLabel { get; private set; }

		public WpfTextDecorator NameBox { get; private set; }
		public WpfTextDecorator VersionBox { get; private set; }
		/// <summary>
		/// A text-box decorator; callers cast it to WpfTextDecorator to read the typed comment.
		/// </summary>
		public WpfTextBoxDecorator DescriptionBox { get; private set; }

		public RelayCommand<object> SaveCommentCommand { get; set; }
		public RelayCommand<object> CancelCommand { get; set; }

		private void InitUi()
		{
			NameLabel = new WpfTextDecorator { Text = Resources.SampleInfoStrings.Name, FontWeight = FontWeights.Normal };
			VersionLabel = new WpfTextDecorator { Text = Resources.SampleInfoStrings.Version, FontWeight = FontWeights.Normal };
			DescriptionLabel = new WpfTextDecorator { Text = Resources.SampleInfoStrings.Description, FontWeight = FontWeights.Normal };

			// if we are revert, or updating a sample this library will not be null.
			if (_currentLibrary != null)
			{
				// An empty TrainingSetModel marks a plain library; any value makes it a training
				// set, which only changes the titles.
				if (string.IsNullOrEmpty(_currentLibrary.TrainingSetModel))
				{
					WindowTitle = Resources.SampleInfoStrings.LibSaveCommentTitle;
					MetaSectionTitle = Resources.SampleInfoStrings.LibMetaData;
				}
				else
				{
					WindowTitle = Resources.SampleInfoStrings.TrainingSaveCommentTitle;
					MetaSectionTitle = Resources.SampleInfoStrings.TrainingMetaData;
				}

				NameBox = new WpfTextDecorator { Text = _currentLibrary.Name, Enabled = false };
				// A new item shows its own version; an existing one shows the next version, for
				// example 3 shows "4".
				VersionBox = new WpfTextDecorator { Text = _isNew ? _currentLibrary.Version.ToString() : (_currentLibrary.Version + 1).ToString(), Enabled = false };
			}
			// if we are reverting an op for updating an op this op should not be null.
			else if (_currentOperatingProcedure != null)
			{
				WindowTitle = Resources.SampleInfoStrings.OpSaveCommentTitle;
				MetaSectionTitle = Resources.SampleInfoStrings.OpMetaData;
				NameBox = new WpfTextDecorator { Text = _currentOperatingProcedure.Name, Enabled = false };
				VersionBox = new WpfTextDecorator { Text = _isNew ? _currentOperatingProcedure.Version.ToString() : (_currentOperatingProcedure.Version + 1).ToString(), Enabled = false };
			}
			// if we are reverting a sample, or creating one from a Source, this sample should not be null.
			else if (_currentSample != null)
			{
				WindowTitle = Resources.SampleInfoStrings.SampleSaveCommentTitle;
				MetaSectionTitle = Resources.SampleInfoStrings.SampleInfo;
				NameBox = new WpfTextDecorator { Text = _currentSample.Name, Enabled = false };
				// Samples ignore _isNew and always show Version + 1.
				VersionBox = new WpfTextDecorator { Text = (_currentSample.Version + 1).ToString(), Enabled = false };
			}
			// Starts empty, so saving stays disabled until the user types a comment.
			DescriptionBox = new WpfTextBoxDecorator { Text = string.Empty, TextChanged = DescriptionTextChanged };

			SaveCommentCommand = new RelayCommand<object>(Save);
			CancelCommand = new RelayCommand<object>(Cancel);
			IsSave = false;
			// fire once to set it up.
			OnNamedPropertyChanged("SaveEnabled");
		}

		private bool DescriptionTextChanged(string val)
		{
			// Tells the binding to re-read SaveEnabled, which recomputes the hint on each
			// keystroke.
			OnNamedPropertyChanged("SaveEnabled");
			return true;
		}

		private void Save(Object param)
		{
			// Must be set before Close so the caller sees true once the window has closed.
			IsSave = true;
			_commentWindow.Close();
		}

		private void Cancel(object param)
		{
			// Leaves IsSave false, which the caller reads as cancelled.
			_commentWindow.Close();
		}

		private void AutoLogoutListener(ThreadedEvent<EventArgs> source)
		{
			// Weak subscription, so the controller's event does not keep the dialog alive after it
			// closes.
			WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", AutoLogoutHandler);
		}

		private void AutoLogoutHandler(object sender, EventArgs e)
		{
			// Auto-logout closes the dialog as a cancel, because IsSave stays false.
			_commentWindow.Close();
		}
	}
}
