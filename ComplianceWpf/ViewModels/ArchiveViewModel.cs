/*
 * Lists archived samples, libraries, training sets and operating procedures from the compliance
 * controller singleton, and restores a selected archived entry on command. Each revert handler
 * runs the same sequence: deserialize the entry's stored JSON, set its Version to the controller's
 * current highest version, ask for a comment in a SaveCommentWindow, store that comment on the
 * controller, show an indeterminate progress dialog, run Revert on a worker task, then report
 * failure or reload the list and raise the controller's refresh event. The comment has to be
 * stored on the controller before Revert runs, because the Revert call receives only the archived
 * entry. An auto-logout event closes the archive viewer window.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Torratra.Common;
using Torratra.Compliance.Resources;
using Torratra.DataTypes.VirtualObjects;
using Torratra.Helpers;
using WpfComponents;
using WpfComponents.BaseWpfDecorators;
using MvvmDialogs;

namespace ComplianceWpf.ViewModels
{
	/// <summary>
	/// View model for the archive viewer; it keeps the owning window so it can close it on
	/// auto-logout.
	/// </summary>
	internal class ArchiveViewModel : ViewModelBase
	{
		/// <summary>
		/// Backing fields for the four bound lists; each is replaced as a whole rather than edited
		/// in place.
		/// </summary>
		private ObservableCollection<DbArchiveSample> _archiveSamples;
		private ObservableCollection<DbArchiveLibrary> _archiveLibrary;
		private ObservableCollection<DbArchiveTraining> _archiveTrainingSets;
		private ObservableCollection<DbArchivedOp> _archiveOps;
		/// <summary>
		/// Used to show the outcome messages after a revert attempt.
		/// </summary>
		private MessageWindows _messageWindows;
		private WpfObjects.ArchiveViewerWindow _archiveViewerWindow;

		/// <summary>
		/// A dialog service of its own, used only to show the progress dialog while a revert runs.
		/// </summary>
		private IDialogService _dialogService = new DialogService();

		public ArchiveViewModel(MessageWindows messageWindows, WpfObjects.ArchiveViewerWindow archiveViewerWindow)
		{
			// All four lists are loaded once here; afterwards a list is reloaded only when a
			// revert of that kind succeeds.
			ArchiveSamples = new ObservableCollection<DbArchiveSample>(Controllers.ComplianceController.Singleton().SampleController.GetAllArchived());
			ArchiveLibraries = new ObservableCollection<DbArchiveLibrary>(Controllers.ComplianceController.Singleton().LibraryController.GetAllArchived());
			ArchiveTrainingSets = new ObservableCollection<DbArchiveTraining>(Controllers.ComplianceController.Singleton().TrainingSetsController.GetAllArchived());
			ArchiveOperatingProcedures = new ObservableCollection<DbArchivedOp>(Controllers.ComplianceController.Singleton().OpController.GetAllArchived());

			_messageWindows = messageWindows;
			_archiveViewerWindow = archiveViewerWindow;
			// Commands take an untyped parameter (the item to revert); each handler casts it and
			// ignores null or an item of another type.
			RevertSampleCommand = new RelayCommand<object>(RevertSample);
			RevertLibraryCommand = new RelayCommand<object>(RevertLibrary);
			RevertTrainingSetCommand = new RelayCommand<object>(RevertTrainingSet);
			RevertOpCommand = new RelayCommand<object>(RevertOp);

			// Registered weakly, so the controller's event does not keep this view model alive.
			AutoLogoutListener(Controllers.ComplianceController.Singleton().UsersController.AutoLogoutEvent);
		}

		public RelayCommand<object> RevertSampleCommand { get; set; }
		public RelayCommand<object> RevertLibraryCommand { get; set; }
		public RelayCommand<object> RevertTrainingSetCommand { get; set; }
		public RelayCommand<object> RevertOpCommand { get; set; }

		/// <summary>
		/// Gets or sets list of Archived Samples.
		/// </summary>
		public ObservableCollection<DbArchiveSample> ArchiveSamples
		{
			// The setter raises a change notification so bindings pick up a freshly loaded
			// collection after a revert.
			get { return _archiveSamples; }
			set
			{
				_archiveSamples = value;
				OnPropertyChanged("ArchiveSamples");
			}
		}
		/// <summary>
		/// Gets or sets list of Libraries.
		/// </summary>
		public ObservableCollection<DbArchiveLibrary> ArchiveLibraries
		{
			get { return _archiveLibrary; }
			set
			{
				_archiveLibrary = value;
				OnPropertyChanged("ArchiveLibraries");
			}
		}

		public ObservableCollection<DbArchiveTraining> ArchiveTrainingSets
		{
			get { return _archiveTrainingSets; }
			set
			{
				_archiveTrainingSets = value;
				OnPropertyChanged("ArchiveTrainingSets");
			}
		}

		public ObservableCollection<DbArchivedOp> ArchiveOperatingProcedures
		{
			get { return _archiveOps; }
			set
			{
				_archiveOps = value;
				OnPropertyChanged("ArchiveOperatingProcedures");
			}
		}

		/// <summary>
		/// Async void because it is a command callback; only the Revert call runs off the UI
		/// thread.
		/// </summary>
		private async void RevertSample(object obj)
		{
			// A null or mismatched parameter makes the whole command a no-op.
			var selectedDbSample = obj as DbArchiveSample;

			if (selectedDbSample != null)
			{
				// Rebuilds the full sample from the JSON snapshot held in the archive row so the
				// comment dialog can show its name.
				var sampleToRevert = JsonTools.Deserialize<Torratra.DataTypes.Sample.Sample>(selectedDbSample.Json);
				// The version shown in the dialog is based on the live highest version, not the
				// archived one; for example, highest 3 shows 4, because the sample dialog always
				// adds one.
				sampleToRevert.Version = Controllers.ComplianceController.Singleton().SampleController.GetHighestVersion(sampleToRevert.SampleId);

				// Passing false marks this as an existing item, so the dialog treats the version
				// as the one to increment.
				var window = new WpfObjects.SaveCommentWindow(sampleToRevert, false)
				{
					Owner = Application.Current.MainWindow,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};

				// if user clicked save, revert sample, otherwise do nothing.
				if (window.ShowCommentWindow())
				{
					// grab comment and pass it to the sample controller.
					Controllers.ComplianceController.Singleton().SampleController.SaveComment = ((WpfTextDecorator)((SaveCommentViewModel)window.DataContext).DescriptionBox).Text;
					// Indeterminate progress with no affirmative button, so the user cannot
					// dismiss it while the revert runs.
					var messageViewModel = new MessageWindowViewModel
					{
						IsIndeterminate = true,
						TitleDecorator = new WpfTextDecorator { Text = ComplianceWpfStrings.Reverting, FontWeight = FontWeights.Bold, FontSize = 20 },
						MessageDecorator = new WpfTextDecorator { Text = ComplianceWpfStrings.RevertingSample, FontWeight = FontWeights.Normal, FontSize = 14 },
						AffirmativeVisibility = false,
						ProgressVisible = true
					};

					// Show loading window
					_dialogService.Show(this, messageViewModel);
					// Written by the worker lambda and read only after the await, once the task
					// has finished.
					bool success = false;

					// Revert sample with current user.
					await Task.Factory.StartNew(() => success = Controllers.ComplianceController.Singleton().SampleController.Revert(selectedDbSample));

					// The continuation after the await resumes on the calling context, so the
					// message windows and the collection replacement happen there.
					if (!success)
					{
						// Any false result from Revert shows the same message about signed items.
						_messageWindows.CymenexMessageOkay(ComplianceWpfStrings.InvalidRevert, ComplianceWpfStrings.CantRevertSigned, "");
					}
					else
					{
						// Reloads from the controller rather than removing the row locally, so the
						// list matches what the controller now holds.
						ArchiveSamples = new ObservableCollection<DbArchiveSample>(Controllers.ComplianceController.Singleton().SampleController.GetAllArchived());
						_messageWindows.CymenexMessageOkay(ComplianceWpfStrings.RevertSuccess, ComplianceWpfStrings.RevertSuccessMessage, "");
						// Unlike the other three handlers, the sample refresh event carries the
						// reverted entry's SampleId.
						Controllers.ComplianceController.Singleton().SampleController.RefreshEvent.Raise(new TypedEventArgs<object>(selectedDbSample.SampleId));

					}
					// Close loading window.
					messageViewModel.CloseDialog();
				}
			}
		}

		/// <summary>
		/// Same flow as RevertSample, but the comment goes into the library controller's
		/// CurrentComment property.
		/// </summary>
		private async void RevertLibrary(object obj)
		{
			var selectedDbLib = obj as DbArchiveLibrary;
			if (selectedDbLib != null)
			{
				// The library is looked up by Id, where samples use SampleId.
				var libraryToRevert = JsonTools.Deserialize<Torratra.DataTypes.Library.Library>(selectedDbLib.Json);
				libraryToRevert.Version = Controllers.ComplianceController.Singleton().LibraryController.GetHighestVersion(libraryToRevert.Id);
				var window = new WpfObjects.SaveCommentWindow(libraryToRevert, false)
				{
					Owner = Application.Current.MainWindow,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};

				// if user clicked save, revert library, otherwise do nothing.
				if (window.ShowCommentWindow())
				{
					// grab comment and pass it to the library controller.
					Controllers.ComplianceController.Singleton().LibraryController.CurrentComment = ((WpfTextDecorator)((SaveCommentViewModel)window.DataContext).DescriptionBox).Text;
					var messageViewModel = new MessageWindowViewModel
					{
						IsIndeterminate = true,
						TitleDecorator = new WpfTextDecorator { Text = ComplianceWpfStrings.Reverting, FontWeight = FontWeights.Bold, FontSize = 20 },
						MessageDecorator = new WpfTextDecorator { Text = ComplianceWpfStrings.RevertingLib, FontWeight = FontWeights.Normal, FontSize = 14 },
						AffirmativeVisibility = false,
						ProgressVisible = true
					};

					// Show loading window
					_dialogService.Show(this, messageViewModel);
					bool success = false;

					// Revert library with current user.
					await Task.Factory.StartNew(() => success = Controllers.ComplianceController.Singleton().LibraryController.Revert(selectedDbLib));

					if (!success)
					{
						_messageWindows.CymenexMessageOkay(ComplianceWpfStrings.InvalidRevert, ComplianceWpfStrings.CantRevertSigned, "");
					}
					else
					{
						ArchiveLibraries = new ObservableCollection<DbArchiveLibrary>(Controllers.ComplianceController.Singleton().LibraryController.GetAllArchived());
						_messageWindows.CymenexMessageOkay(ComplianceWpfStrings.RevertSuccess, ComplianceWpfStrings.RevertSuccessMessage, "");
						// Raised with no arguments, so listeners refresh without knowing which
						// library changed.
						Controllers.ComplianceController.Singleton().LibraryController.RefreshEvent.Raise();
					}
					// Close loading window.
					messageViewModel.CloseDialog();
				}
			}
		}

		/// <summary>
		/// Training sets are stored as Library JSON; the comment dialog tells them apart from
		/// libraries by a non-empty TrainingSetModel.
		/// </summary>
		private async void RevertTrainingSet(object obj)
		{
			var selectedDbTraining = obj as DbArchiveTraining;
			if (selectedDbTraining != null)
			{
				var libraryToRevert = JsonTools.Deserialize<Torratra.DataTypes.Library.Library>(selectedDbTraining.Json);
				// The highest version comes from the training sets controller, not the library
				// controller, even though the object is a Library.
				libraryToRevert.Version = Controllers.ComplianceController.Singleton().TrainingSetsController.GetHighestVersion(libraryToRevert.Id);
				var window = new WpfObjects.SaveCommentWindow(libraryToRevert, false)
				{
					Owner = Application.Current.MainWindow,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};

				// if user clicked save, revert training set, otherwise do nothing.
				if (window.ShowCommentWindow())
				{
					// grab comment and pass it to the training sets controller.
					Controllers.ComplianceController.Singleton().TrainingSetsController.CurrentComment = ((WpfTextDecorator)((SaveCommentViewModel)window.DataContext).DescriptionBox).Text;
					var messageViewModel = new MessageWindowViewModel
					{
						IsIndeterminate = true,
						TitleDecorator = new WpfTextDecorator { Text = ComplianceWpfStrings.Reverting, FontWeight = FontWeights.Bold, FontSize = 20 },
						MessageDecorator = new WpfTextDecorator { Text = ComplianceWpfStrings.RevertingTrainingSet, FontWeight = FontWeights.Normal, FontSize = 14 },
						AffirmativeVisibility = false,
						ProgressVisible = true
					};

					// Show loading window
					_dialogService.Show(this, messageViewModel);
					bool success = false;

					// Revert training set with current user.
					await Task.Factory.StartNew(() => success = Controllers.ComplianceController.Singleton().TrainingSetsController.Revert(selectedDbTraining));

					if (!success)
					{
						_messageWindows.CymenexMessageOkay(ComplianceWpfStrings.InvalidRevert, ComplianceWpfStrings.CantRevertSigned, "");
					}
					else
					{
						ArchiveTrainingSets = new ObservableCollection<DbArchiveTraining>(Controllers.ComplianceController.Singleton().TrainingSetsController.GetAllArchived());
						_messageWindows.CymenexMessageOkay(ComplianceWpfStrings.RevertSuccess, ComplianceWpfStrings.RevertSuccessMessage, "");
						Controllers.ComplianceController.Singleton().TrainingSetsController.RefreshEvent.Raise();
					}
					// Close loading window.
					messageViewModel.CloseDialog();
				}
			}
		}
		/// <summary>
		/// Same flow for operating procedures, which are identified by Guid.
		/// </summary>
		private async void RevertOp(object obj)
		{
			var selectedDbOp = obj as DbArchivedOp;
			if (selectedDbOp != null)
			{
				var opToRevert = JsonTools.Deserialize<Torratra.DataTypes.OperatingProcedures.OperatingProcedure>(selectedDbOp.Json);
				opToRevert.Version = Controllers.ComplianceController.Singleton().OpController.GetHighestVersion(opToRevert.Guid);
				var window = new WpfObjects.SaveCommentWindow(opToRevert, false)
				{
					Owner = Application.Current.MainWindow,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};

				// if user clicked save, revert op, otherwise do nothing.
				if (window.ShowCommentWindow())
				{
					// grab comment and pass it to the op controller.
					Controllers.ComplianceController.Singleton().OpController.CurrentComment = ((WpfTextDecorator)((SaveCommentViewModel)window.DataContext).DescriptionBox).Text;
					var messageViewModel = new MessageWindowViewModel
					{
						IsIndeterminate = true,
						TitleDecorator = new WpfTextDecorator { Text = ComplianceWpfStrings.Reverting, FontWeight = FontWeights.Bold, FontSize = 20 },
						MessageDecorator = new WpfTextDecorator { Text = ComplianceWpfStrings.RevertingOp, FontWeight = FontWeights.Normal, FontSize = 14 },
						AffirmativeVisibility = false,
						ProgressVisible = true
					};

					// Show loading window
					_dialogService.Show(this, messageViewModel);
					bool success = false;

					// Revert op with current user.
					await Task.Factory.StartNew(() => success = Controllers.ComplianceController.Singleton().OpController.Revert(selectedDbOp));

					if (!success)
					{
						_messageWindows.CymenexMessageOkay(ComplianceWpfStrings.InvalidRevert, ComplianceWpfStrings.CantRevertSigned, "");
					}
					else
					{
						// Only the operating procedure list is reloaded; the other three lists
						// keep their current contents.
						ArchiveOperatingProcedures = new ObservableCollection<DbArchivedOp>(Controllers.ComplianceController.Singleton().OpController.GetAllArchived());
						_messageWindows.CymenexMessageOkay(ComplianceWpfStrings.RevertSuccess, ComplianceWpfStrings.RevertSuccessMessage, "");
						Controllers.ComplianceController.Singleton().OpController.RefreshEvent.Raise();
					}
					// Close loading window.
					messageViewModel.CloseDialog();
				}
			}
		}

		/// <summary>
		/// "Event" names the member on ThreadedEvent that the weak manager attaches to; a weak
		/// subscription needs no matching removal.
		/// </summary>
		private void AutoLogoutListener(ThreadedEvent<EventArgs> source)
		{
			WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", AutoLogoutHandler);
		}

		private void AutoLogoutHandler(object sender, EventArgs e)
		{
			// Closing the viewer window ends the archive session when the user is logged out
			// automatically.
			_archiveViewerWindow.Close();
		}
	}
}
