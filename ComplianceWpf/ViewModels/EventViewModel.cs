/*
 * Backs an audit-trail viewer. It loads stored events through EventController and keeps two lists:
 * all loaded events, and a bindable Events list that is rebuilt whenever a date, action, user or
 * serial-number filter property is set. The view window is created in the constructor with this
 * instance as its DataContext. Events are reloaded when the opened handler fires and, while the
 * trail is open, whenever the controller reports an added event. _isUpdatingEvents suppresses
 * filtering while several filter properties are reset together, and commands export the visible
 * events, archive them to a report and reset the filters.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using Infragistics.Documents.Excel;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.ExcelExporter;
using Microsoft.Win32;
using Torratra.Common;
using Torratra.Compliance;
using Torratra.Compliance.Resources;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes;
using Torratra.Helpers;
using Torratra.Records;
using ComplianceWpf.WpfObjects;
using Controllers;
using WpfComponents;

namespace ComplianceWpf.ViewModels
{
    public class EventViewModel : ViewModelBase
    {
        /// <summary>
        /// Source name passed to SystemLogger with every logged exception.
        /// </summary>
        private const string _logger = "ComplianceWpf.ViewModels.EventViewModel";
        private XamDataGrid _eventGrid;
        private EventController _eventController;
        /// <summary>
        /// Every loaded event, unfiltered and in the order the controller returned them;
        /// ApplyFilters starts from this list each time it runs.
        /// </summary>
        private List<Events> _allEvents;
        private MessageWindows _messageWindow;
        public EventViewerWindow EventViewerUc;
        private bool _isAdmin;
        /// <summary>
        /// While true, ApplyFilters does nothing, so setting several filter properties in a row
        /// filters only once at the end.
        /// </summary>
        private bool _isUpdatingEvents;
        /// <summary>
        /// Set when the audit trail is opened and cleared when it is left; added events trigger a
        /// reload only while it is set.
        /// </summary>
        private bool _aduitTrailOpen;
        private DateTime _toDate;
        private DateTime _fromDate;
        private string _selectedAction;
        private string _selectedUser;
        private string _selectedSerialNumber;
        /// <summary>
        /// Raised by LeaveAuditTrail so listeners learn that the viewer was left.
        /// </summary>
        public EventSource LeaveAuditTrailEvent = new EventSource();
        
        public EventViewModel(EventController eventController, MessageWindows messageWindow)
        {
            this._eventController = eventController;
            this._messageWindow = messageWindow;
            // The view gets this instance as DataContext, and its grid is kept so the Excel export
            // can write out what the grid shows.
            EventViewerUc = new EventViewerWindow { DataContext = this };
            _eventGrid = EventViewerUc.EventGrid;

            ExportEventsCommand = new RelayCommand<object>(this.ExportEvents);
            ArchiveEventsCommand = new RelayCommand<object>(this.ArchiveEvents);
            ResetFiltersCommand = new RelayCommand<object>(this.ResetFilters);
            
            _allEvents = new List<Events>();
            Actions = new List<string>();
            Users = new List<string>();
            SerialNumbers = new List<string>();
            // Subscribes weakly, so the controller's event does not keep this view model alive.
            EventAddedListener(eventController.EventAdded);
        }

        /// <summary>
        /// The filtered, bound list; it is replaced rather than modified on every load or filter,
        /// and then announced with a property-changed notification.
        /// </summary>
        public List<Events> Events { get; set; }
        public bool IsAdmin
        {
            get { return _isAdmin; }
            set
            {
                _isAdmin = value;
                OnPropertyChanged("IsAdmin");
            }
        }

        public bool LoadEvents()
        {
            // Returns true whatever the controller's GetAll reported.
            GetEvents();
            
            return true;
        }

        public DateTime ToDate
        {
            get { return _toDate; }
            // Each filter setter refilters before raising its own change notification, so Events
            // is already updated when the filter value is announced.
            set
            {
                _toDate = value; 
                ApplyFilters();
                OnPropertyChanged("ToDate");
            }
        }
        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                _fromDate = value; 
                ApplyFilters();
                OnPropertyChanged("FromDate");
            }
        }
        /// <summary>
        /// Filter choices rebuilt by GetEvents: the first entry is the "all" sentinel and the rest
        /// are the distinct values found in the loaded events, sorted.
        /// </summary>
        public List<string> Actions { get; set; }
        public string SelectedAction
        {
            get { return _selectedAction; }
            set 
            { 
                _selectedAction = value;
                ApplyFilters();
                OnPropertyChanged("SelectedAction");
            }
        }
        public List<string> Users { get; set; }
        public string SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                _selectedUser = value;
                ApplyFilters();
                OnPropertyChanged("SelectedUser");
            }
        }
        public List<string> SerialNumbers { get; set; }
        public string SelectedSerialNumber
        {
            get { return _selectedSerialNumber; }
            set
            {
                _selectedSerialNumber = value;
                ApplyFilters();
                OnPropertyChanged("SelectedSerialNumber");
            }
        }

        /// <summary>
        /// Weakly subscribes the opened handler to a source's Event; each raise reloads the events
        /// and resets the filters.
        /// </summary>
        public void OpenAuditTrailListener(EventSource source)
        {
            WeakEventManager<EventSource, EventArgs>.AddHandler(source, "Event", AuditTrailOpenedHandler);
        }

        public void EventAddedListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", EventAddedHandler);
        }
        
        /// <summary>
        /// Lets the user pick a file and format, then writes the visible events. The default name
        /// is the export file name plus a UTC timestamp, and the chosen path is stored in
        /// RecordHandler.LastSaveFilePath so the next dialog opens in the same folder.
        /// </summary>
        private void ExportEvents(object param)
        {
            try
            {
                var fileDialog = new SaveFileDialog
                {
                    Filter = "CSV File (.txt)|*.txt|XLXS2007 File (.xlsx)|*.xlsx",
                    Title = ReportStrings.ExportAuditTrail,
                    FileName = $"{ReportStrings.AuditTrailCsvFileName}{DateTime.UtcNow.ToString("yy_MM_dd_HH_mm_ss") }",
                    OverwritePrompt = true,
                    InitialDirectory = Path.GetDirectoryName(RecordHandler.LastSaveFilePath)
                };

                if (fileDialog.ShowDialog() == true)
                {
                    var path = fileDialog.FileName;
                    RecordHandler.LastSaveFilePath = fileDialog.FileName;

                    // FilterIndex is one-based: 1 is the semicolon-separated text entry, 2 the
                    // xlsx entry.
                    switch (fileDialog.FilterIndex)
                    {
                        case 1:
                            // With no visible events nothing is written and no file is created.
                            if (Events != null && Events.Any())
                            {
                                // exports a .txt/.csv
                                var events = new StringBuilder();

                                // Fields are separated by semicolons and rows end with CRLF; only
                                // Details goes through CsvField, so the other fields are written
                                // as they are.
                                events.Append("Type;Action;Created;UserId;DeviceSerialNum;Details\r\n");
                                foreach (var eventse in Events)
                                {
                                    events.Append(
                                        $"{eventse.Type.AsString()};{eventse.Action.AsString()};{eventse.Created};{eventse.UserId};{eventse.DeviceSerialNum};{CsvField(eventse.Details)}\r\n");
                                }
                                File.WriteAllText(path, events.ToString());
                            }
                            break;
                        case 2:
                            // Exports a .xlxs
                            var exporter = new DataPresenterExcelExporter();
                            // Writes the grid's current contents rather than the Events list, in
                            // the macro-enabled 2007 workbook format.
                            exporter.Export(_eventGrid, path, WorkbookFormat.Excel2007MacroEnabled, new ExportOptions());
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure from the dialog, the file write or the exporter is shown to the user
                // and logged instead of propagating.
                _messageWindow.CymenexMessageOkay("Error Exporting Audit Trail", e.Message);
                SystemLogger.Exception(_logger, "Error exporting audit trail", e);
            }
        }

        /// <summary>
        /// Quotes a field only if it holds the separator, a quote or a line break, and doubles the
        /// quotes inside it. For example, a"b;c becomes "a""b;c", plain text passes through
        /// unchanged, and null becomes empty.
        /// </summary>
        private static string CsvField(string value)
        {
            if (value == null) return string.Empty;
            if (value.IndexOfAny(new[] { ';', '"', '\r', '\n' }) < 0) return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Saves the visible events as an audit-trail report and can then clear the stored events.
        /// Clearing is offered only when the visible count equals the loaded count (for example 50
        /// of 50), and that question comes before the save dialog. Events are cleared and reloaded
        /// only if the user agreed and the dialog did not report an error.
        /// </summary>
        private void ArchiveEvents(object param)
        {
            var clearEvents = false;
            if (Events.Count == _allEvents.Count)
            {
                clearEvents = _messageWindow.CymenexMessageYesNo(ReportStrings.ClearEvents, ReportStrings.ClearEventsQuestion);
            }
            
            var recordHandler = new RecordHandler();
            var fileName = $"{ReportStrings.AuditTrailReportFileName}{DateTime.UtcNow.ToString("yy_MM_dd_HH_mm_ss") }";
            if (!recordHandler.SaveReportDialog(new ERR(false), fileName).IsAnError)
            {
                // The report goes to RecordHandler.LastSaveFilePath, read after the dialog
                // returns, and contains the filtered Events list.
                ReportController.Singleton().AuditTrailReport(RecordHandler.LastSaveFilePath, Events);
                if (clearEvents)
                {
                    _eventController.ClearEvents();
                    GetEvents();
                }
            }
        }

        /// <summary>
        /// Flattens an event into seven display strings in a fixed order, with Created formatted by
        /// GlobalParams.DateTimeString.
        /// </summary>
        private List<string> EventToStringList(Events events)
        {
            return new List<string>()
            {
                events.EventTypeString,
                events.EventActionString,
                events.Created.ToString(GlobalParams.DateTimeString),
                events.UserId,
                events.FullName,
                events.DeviceSerialNum,
                events.Details
            };
        }

        /// <summary>
        /// Reloads everything from the controller. Each stored event is wrapped in an Events object
        /// with the user's full name added, the newest-first Events list is built, and the three
        /// choice lists are refilled with their "all" sentinels first. The selections are then
        /// reset to those sentinels and the bindings are notified.
        /// </summary>
        private void GetEvents()
        {
            var dbEvents = new List<DbEvents>();
            
            // If GetAll reports failure, the list stays empty and the view is cleared rather than
            // left with old data.
            if (_eventController.GetAll())
            {
                dbEvents = _eventController.DbEvents;
            }
            // Caches full names per user id for this load, so each found user is looked up once;
            // ids with no user found are not cached and are looked up again.
            var userIdFullNames = new Dictionary<string, string>();
            _allEvents = dbEvents.Select(dbEventse =>
            {
                var events = new Events(dbEventse);
                // A failed lookup is logged and the event is kept without a full name.
                try
                {
                    if (dbEventse.UserId != string.Empty)
                    {
                        if (userIdFullNames.ContainsKey(dbEventse.UserId))
                        {
                            events.FullName = userIdFullNames[dbEventse.UserId];
                        }
                        else
                        {
                            var user = ComplianceController.Singleton().UsersController.GetUser(dbEventse.UserId);
                            if (user != null)
                            {
                                events.FullName = user.FullName;
                                userIdFullNames.Add(dbEventse.UserId, events.FullName);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    SystemLogger.Exception(_logger, "Error finding Full Name", e);
                }

                return events;
            }).ToList();

            // Newest first: sort ascending by Created, then reverse.
            Events = new List<Events>(_allEvents.OrderBy(x => x.Created).Reverse());

            // Suppresses ApplyFilters for the selection resets at the end, so after a load Events
            // is the full newest-first list with every selection on its "all" entry.
            _isUpdatingEvents = true;
            Actions.Clear();
            Users.Clear();
            SerialNumbers.Clear();
            Actions.Add(ComplianceWpfStrings.AllActions);
            Users.Add(ComplianceWpfStrings.AllUsers);
            SerialNumbers.Add(ComplianceWpfStrings.AllSerialNumbers);
            Actions.AddRange(_allEvents.Select(x => x.Action.AsString()).Distinct().OrderBy(x => x));
            Users.AddRange(_allEvents.Select(x => x.UserId).Distinct().OrderBy(x => x));
            SerialNumbers.AddRange(_allEvents.Select(x => x.DeviceSerialNum).Distinct().OrderBy(x => x));
            OnNamedPropertyChanged("Events");
            OnNamedPropertyChanged("SerialNumbers");
            OnNamedPropertyChanged("Actions");
            OnNamedPropertyChanged("Users");
            SelectedAction = Actions.First();
            SelectedUser = Users.First();
            SelectedSerialNumber = SerialNumbers.First();
            _isUpdatingEvents = false;
        }

        public bool LeaveAuditTrail()
        {
            // Raises the leave event before clearing the open flag; after that, added events no
            // longer reload the list.
            LeaveAuditTrailEvent.RaiseInvoked();
            _aduitTrailOpen = false;

            return true;
        }
        

        /// <summary>
        /// Marks the trail open, reloads, then resets the filters; ResetFilters takes the first
        /// entry of each choice list, which GetEvents has just filled.
        /// </summary>
        private void AuditTrailOpenedHandler(object sender, EventArgs e)
        {
            _aduitTrailOpen = true;
            GetEvents();
            ResetFilters(new object());
        }

        /// <summary>
        /// Rebuilds Events from all loaded events by applying each active filter in turn. The
        /// half-open date range from FromDate to just before ToDate is used only when ToDate is
        /// later than FromDate; then come action, user and serial number, each skipped while its
        /// "all" sentinel is selected. Does nothing while _isUpdatingEvents is set, before Events
        /// exists, or when no events are loaded.
        /// </summary>
        private void ApplyFilters()
        {
            if (Events != null && _allEvents.Any() && !_isUpdatingEvents)
            {
                Events = new List<Events>(_allEvents);

                if (ToDate.Ticks - FromDate.Ticks > 0)
                {
                    Events = Events.Where(x => x.Created.Ticks < ToDate.Ticks && x.Created.Ticks >= FromDate.Ticks).ToList();
                }

                if (!SelectedAction.Equals(ComplianceWpfStrings.AllActions))
                {
                    Events = Events.Where(x => x.Action.AsString().Equals(SelectedAction)).ToList();
                }
                if (!SelectedUser.Equals(ComplianceWpfStrings.AllUsers))
                {
                    Events = Events.Where(x => x.UserId.Equals(SelectedUser)).ToList();
                }
                if (!SelectedSerialNumber.Equals(ComplianceWpfStrings.AllSerialNumbers))
                {
                    Events = Events.Where(x => x.DeviceSerialNum.Equals(SelectedSerialNumber)).ToList();
                }

                OnNamedPropertyChanged("Events");
            }
        }

        /// <summary>
        /// Widens the date range to cover every event: FromDate becomes midnight of the earliest
        /// event's day and ToDate the current local time, so an earliest event at 14:30 still falls
        /// inside. Selections return to their first entries, then the flag is cleared and the
        /// filters are applied once.
        /// </summary>
        private void ResetFilters(object o)
        {
            _isUpdatingEvents = true;
            if (_allEvents.Any())
            {
                ToDate = DateTime.Now;
                var minDateTime = _allEvents.Min(x => x.Created).DateTime;
                FromDate = new DateTime(minDateTime.Year, minDateTime.Month, minDateTime.Day, 00, 00, 00);
            }
            SelectedAction = Actions.First();
            SelectedUser = Users.First();
            SelectedSerialNumber = SerialNumbers.First();
            _isUpdatingEvents = false;
            ApplyFilters();
        }

        private void EventAddedHandler(object sender, EventArgs eventAdded)
        {
            // Reloads only while the trail is open; a reload puts every selection back on its
            // "all" entry.
            if (_aduitTrailOpen)
            {
                GetEvents();
            }
        }

        #region ICommands

        /// <summary>
        /// Bound by the view and created in the constructor.
        /// </summary>
        public RelayCommand<object> ExportEventsCommand { get; set; }
        public RelayCommand<object> ArchiveEventsCommand { get; set; }
        public RelayCommand<object> ResetFiltersCommand { get; set; }

        #endregion ICommands
    }
}
