/*
 * Drives the device sync screen by weakly subscribing to the sync controller's completion,
 * operation, item and item-count events and mirroring them into bindable properties and an item
 * collection. It hosts its own SyncUc with itself as data context. Sync must be called first: it
 * stores the spectrometer view model, blocks leaving, marks the device busy, clears old results
 * and starts the controller's main sync. On completion the busy and leave flags are released, and
 * after a successful sync that produced suitability tests the user may save one PDF report per
 * test. ExitSync only raises SyncLeaveEvent.
 */
using Controllers;
using Torratra.Helpers;
using Torratra.DataTypes.DeviceFactoryInformation;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using WpfComponents;
using WpfComponents.UserControls;
using WpfComponents.WpfStrings;
using Torratra.Common;
using MvvmDialogs;
using Torratra.Records;
using System.Linq;
using Torratra.DataTypes;
using Torratra.ViewModels.ComplianceViewModels;

namespace Torratra.ViewModels
{
    public class SyncSummaryViewModel : ViewModelBase
    {
        /// <summary>
        /// Subscriptions go through WeakEventManager, so the controller's events do not keep this
        /// view model alive; the screen's SyncUc is created here and bound to this instance.
        /// </summary>
        public SyncSummaryViewModel(DeviceSyncController deviceSyncController, MessageWindows messageWindows)
        {
            _messageWindows = messageWindows;
            _deviceSyncController = deviceSyncController;
            SyncCompleteListener(_deviceSyncController.SyncComplete);
            SyncTypeChangeListner(_deviceSyncController.SyncTypeChanged);
            SyncItemChangedListner(_deviceSyncController.SyncItemChanged);
            SyncItemCountChangedListner(_deviceSyncController.SyncItemCountChanged);
            _currentSyncItem = new ObservableCollection<SyncGridItem>();
            _canLeaveSync = true;

            SyncSummaryUc = new SyncUc
            {
                DataContext = this
            };

            ExitSyncCommand = new RelayCommand<object>(ExitSync);
        }

        public System.Windows.Controls.UserControl SyncSummaryUc { get; set; }
        public RelayCommand<object> ExitSyncCommand { get; set; }

        /// <summary>
        /// Replacing the controller through this setter does not move the event subscriptions made
        /// in the constructor.
        /// </summary>
        public DeviceSyncController DeviceSyncController
        {
            get
            {
                return _deviceSyncController;
            }
            set
            {
                _deviceSyncController = value;
            }
        }

        public string CurrentSynceOperation
        {
            get
            {
                return _currentSyncOperation;
            }
            set
            {
                _currentSyncOperation = value;
                OnPropertyChanged("CurrentSynceOperation");
            }
        }

        public string CurrentSyncItemCount
        {
            get
            {
                return _currentSyncItemCount;
            }
            set
            {
                _currentSyncItemCount = value;
                OnPropertyChanged("CurrentSyncItemCount");
            }
        }

        public ObservableCollection<SyncGridItem> CurrentSyncItem
        {
            get
            {
                return _currentSyncItem;
            }
        }

        /// <summary>
        /// Read-only for bindings; it changes only through the field in Sync and
        /// SyncCompleteOnEvent, each followed by an explicit change notification.
        /// </summary>
        public bool CanLeaveSync
        {
            get
            {
                return _canLeaveSync;
            }
        }

        /// <summary>
        /// Raised by ExitSync to tell subscribers the user asked to leave the sync screen.
        /// </summary>
        public EventSource SyncLeaveEvent = new EventSource();

        private MessageWindows _messageWindows;
        private string _currentSyncOperation;
        private DeviceSyncController _deviceSyncController;
        private ObservableCollection<SyncGridItem> _currentSyncItem;
        private string _currentSyncItemCount;
        private SpectrometerViewModel _spectrometerVm;
        private bool _canLeaveSync;
        private readonly IDialogService _dialogService = new DialogService();
        /// <summary>
        /// The stored view model is reused by SyncCompleteOnEvent to clear IsDeviceBusy, so
        /// completion handling depends on this call having run first.
        /// </summary>
        public void Sync(SpectrometerViewModel _specVm)
        {
            _spectrometerVm = _specVm;

            _canLeaveSync = false; // don't allow to leave viewmodel while syncing; need to wait for process to finish
            OnNamedPropertyChanged("CanLeaveSync");

            _spectrometerVm.IsDeviceBusy = true;
            ClearData();
            // The device's LaserClass3B flag and serial number go to the controller only after the
            // busy flag is set and the previous results are cleared.
            _deviceSyncController.MainSync(_spectrometerVm.LaserClass3B, _spectrometerVm.SerialNumber);
        }

        public void SyncCompleteListener(EventSource source)
        {
            // The event is looked up by the name "Event", so that string must match the
            // EventSource member being subscribed to.
            WeakEventManager<EventSource, System.EventArgs>.AddHandler(source, "Event", SyncCompleteOnEvent);
        }

        private void SyncCompleteOnEvent(object sender, System.EventArgs e)
        {
            _canLeaveSync = true; // sync has ended, allow to leave viewmodel
            OnNamedPropertyChanged("CanLeaveSync");

            _spectrometerVm.IsDeviceBusy = false;
            
            // The save prompt appears only if the last sync succeeded and at least one suitability
            // test was synced; otherwise completion just releases the flags.
            if (_deviceSyncController.LastSyncSucceed && _deviceSyncController.SyncedSSts.Any())
            {
                if (_messageWindows.CymenexMessageYesNo(ViewModelStrings.SaveSst, ViewModelStrings.SaveSstMessage, ""))
                {
                    // The default name is the report name plus a UTC timestamp in
                    // yy_MM_dd_HH_mm_ss form, and the dialog starts in the folder of the last
                    // saved file.
                    var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                    {
                        Filter = "PDF (.pdf)|*.pdf",
                        Title = DataTypes.DataTypesStrings.Export,
                        InitialDirectory = System.IO.Path.GetDirectoryName(RecordHandler.LastSaveFilePath),
                        FileName = $"{ViewModelStrings.SuitabilityReportName}{DateTime.UtcNow.ToString("yy_MM_dd_HH_mm_ss")}",
                        OverwritePrompt = true
                    };

                    var saveFileResult = saveFileDialog.ShowDialog();
                    // ShowDialog returns a nullable bool; null and false both mean the user
                    // cancelled, so nothing is written.
                    if (saveFileResult != null && (bool)saveFileResult)
                    {
                        var reportCount = _deviceSyncController.SyncedSSts.Count();
                        var reportIndex = 0;
                        foreach (var test in _deviceSyncController.SyncedSSts)
                        {
                            // A test is marked expired when the current Unix time is strictly
                            // later than its smart tip expiry time; equal values count as not
                            // expired.
                            test.Expired = new Common.GlobalDateTime(true).UnixTime > test.DeviceMetaData.SmartTipExpireDate;

                            // With one test the chosen name is used as is. With several, the
                            // pre-increment numbers them from 1, so choosing Report.pdf for three
                            // tests writes Report_1.pdf, Report_2.pdf and Report_3.pdf in the same
                            // folder.
                            var savePath = reportCount == 1 ? saveFileDialog.FileName : System.IO.Path.Combine(System.IO.Path.GetDirectoryName(saveFileDialog.FileName), $"{System.IO.Path.GetFileNameWithoutExtension(saveFileDialog.FileName)}_{++reportIndex}.pdf");

                            // Each report is attributed to a User built only from the test's own
                            // UserName.
                            ReportController.Singleton().SSTReport(savePath, test, new Torratra.DataTypes.User { UserName = test.UserName });
                        }
                    }
                }
            }
        }

        private void ExitSync(object o)
        {
            SyncLeaveEvent.Raise();
        }

        #region eventlisteners
        /// <summary>
        /// Operation and item-count events carry a plain string that the handlers copy straight
        /// into the bound properties.
        /// </summary>
        private void SyncTypeChangeListner(ThreadedEvent<TypedEventArgs<string>> source)
        {
            WeakEventManager<ThreadedEvent<TypedEventArgs<string>>,
                TypedEventArgs<string>>.AddHandler(source, "Event", SyncTypeChangeHandler);
        }

        private void SyncTypeChangeHandler(object source, TypedEventArgs<string> eventArgs)
        {
            CurrentSynceOperation = eventArgs.Data;
        }

        private void SyncItemCountChangedListner(ThreadedEvent<TypedEventArgs<string>> source)
        {
            WeakEventManager<ThreadedEvent<TypedEventArgs<string>>,
                TypedEventArgs<string>>.AddHandler(source, "Event", SyncItemCountChangeHandler);
        }

        private void SyncItemCountChangeHandler(object source, TypedEventArgs<string> eventArgs)
        {
            CurrentSyncItemCount = eventArgs.Data;
        }

        private void SyncItemChangedListner(ThreadedEvent<TypedEventArgs<Tuple<string, string, string>>> source)
        {
            WeakEventManager<ThreadedEvent<TypedEventArgs<Tuple<string, string, string>>>,
                TypedEventArgs<Tuple<string, string, string>>>.AddHandler(source, "Event", SyncItmeChangedHandler);
        }
        
        /// <summary>
        /// The ObservableCollection is changed through a blocking Dispatcher.Invoke because a bound
        /// collection must be modified on the UI thread, while the threaded event may arrive on
        /// another thread.
        /// </summary>
        private void SyncItmeChangedHandler(object source, TypedEventArgs<Tuple<string, string, string>> eventArgs)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                _currentSyncItem.Add(new SyncGridItem(eventArgs.Data.Item1, eventArgs.Data.Item2, eventArgs.Data.Item3));
            }));
            OnNamedPropertyChanged("CurrentSyncItem");
        }
        #endregion

        /// <summary>
        /// The backing fields are set directly, so clearing the operation and count texts raises no
        /// change notification; the collection's Clear does notify its bindings.
        /// </summary>
        private void ClearData()
        {
            _currentSyncItem.Clear();
            _currentSyncItemCount = string.Empty;
            _currentSyncOperation = string.Empty;
        }
    }
}
