/*
 * Owns the compliance database connection and the controllers that work on it, all reached through
 * one static instance. The constructor opens an SQLite database and, only when it connects, builds
 * the event, system-configuration, users and signatures controllers. The operating-procedure,
 * library, training-set and sample controllers are built on each user login and dropped on logout
 * by handlers subscribed weakly. Property getters return null while the connection or the relevant
 * query is missing, so callers must check for null.
 */
using System;
using System.Windows;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.SQL;
using Torratra.Compliance.Sql;
using Torratra.DataTypes;
using Torratra.DataTypes.Records;

namespace Controllers
{
    public class ComplianceController
    {
        private IDatabaseConnection dbConnection;
        private SignaturesController _signaturesController;
        private readonly DatabaseManager _database;
        private SystemConfigurationController _systemConfigurationController;
        private readonly EventController _eventController;
        private OpController _opController;
        private LibraryController _libraryController;
        private TrainingSetsController _trainingSetsController;

        private static ComplianceController _complianceController;
        private SampleController _sampleController;
        private readonly UsersController _usersController;
        private bool _hasValidConnection;

        public EventSource DatabaseConnectionChanged = new EventSource();
        public ThreadedEvent<EventArgs> ControllersInitialzed = new ThreadedEvent<EventArgs>();

        /// <summary>
        /// The event and system-configuration controllers are built before the users controller
        /// because it receives them through the property getters, which would otherwise yield null.
        /// </summary>
        private ComplianceController(string name, bool encrypt)
        {
            HasValidConnection = false;
            var path = System.IO.Path.Combine(SqlStrings.DatabaseLocation(), name);
            dbConnection = new SQLiteConnection(path, encrypt);
            _database = new DatabaseManager(dbConnection);
            if (_database.IsConnected)
            {
                HasValidConnection = true;
                
                _eventController = new EventController(_database.EventsQuery);
                _systemConfigurationController = new SystemConfigurationController(_database.SystemConfigurationQuery);
                _usersController = new UsersController(_database.UsersQuery, this.EventController, this.SystemConfigurationController);
                // The hooks are attached once per instance, so the per-user controllers are
                // rebuilt on each login the users controller raises.
                UserLoginListener(_usersController.LoginEvent);
                UserLogoutListener(_usersController.LogoutEvent);
                _signaturesController = new SignaturesController(this);
            }
        }

        /// <summary>
        /// Clears the connection's session and reports whether the session is still connected
        /// afterwards.
        /// </summary>
        public bool ClearSession()
        {
            dbConnection.Clear();
            return dbConnection.Session.IsConnected;
        }

        public void FlushSession()
        {
            dbConnection.Flush();
        }

        /// <summary>
        /// Creates the instance only once, and only when GlobalParams.IsCompliance is set. A failed
        /// connection stays cached, so later calls return false without retrying. The result is
        /// true only for an existing, connected instance.
        /// </summary>
        public static bool InitializeSingleton(string name, bool encrypt)
        {
            if (GlobalParams.IsCompliance && _complianceController == null)
            {
                _complianceController = new ComplianceController(name, encrypt);
            }
            return _complianceController != null && _complianceController.HasValidConnection;
        }

        public static ComplianceController Singleton()
        {
            return _complianceController;
        }

        /// <summary>
        /// Adds an IsCompliance check to what InitializeSingleton reports, so the result is false
        /// when compliance is off, even if an instance exists.
        /// </summary>
        public static bool SingletonValid()
        {
            return GlobalParams.IsCompliance && _complianceController != null && _complianceController.HasValidConnection;
        }

        /// <summary>
        /// Read through the UsersController getter, so it is null while the connection is invalid.
        /// </summary>
        public DbUser CurrentUser
        {
            get
            {
                return this.UsersController?._currentUser;
            }
        }

        public SignaturesController SignaturesController
        {
            get
            {
                if (!HasValidConnection) return null;
                return _signaturesController;
            }
        }

        public UsersController UsersController
        {
            get
            {
                if (!HasValidConnection) return null;
                return _usersController;
            }
        }

        /// <summary>
        /// Guarded by its field and query rather than by HasValidConnection. The field is set only
        /// when the constructor connected.
        /// </summary>
        public SystemConfigurationController SystemConfigurationController
        {
            get
            {
                if (_systemConfigurationController == null || _database.SystemConfigurationQuery == null) return null;
                return _systemConfigurationController;
            }
        }

        /// <summary>
        /// Null while EventsQuery is null, and also null before the first login, because the sample
        /// controller is built only then.
        /// </summary>
        public SampleController SampleController
        {
            get
            {
                if (_database.EventsQuery == null) return null;
                return _sampleController;
            }
        }

        public EventController EventController
        {
            get
            {
                if (_database.EventsQuery == null) return null;
                return _eventController;
            }
        }

        public OpController OpController
        {
            get
            {
                if (_database.OperatingProcedureQuery == null) return null;
                return _opController;
            }
        }

        /// <summary>
        /// Gated on EventsQuery like the training-set and sample getters. After logout it returns
        /// null because the field has been cleared.
        /// </summary>
        public LibraryController LibraryController
        {
            get
            {
                if (_database.EventsQuery == null) return null;
                return _libraryController;
            }
        }

        public TrainingSetsController TrainingSetsController
        {
            get
            {
                if (_database.EventsQuery == null) return null;
                return _trainingSetsController;
            }
        }

        public DatabaseManager Database
        {
            get
            {
                if (!HasValidConnection) return null;
                return _database;
            }
        }

        /// <summary>
        /// WeakEventManager holds this controller only weakly, so the users controller's event does
        /// not keep it alive.
        /// </summary>
        private void UserLoginListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, nameof(ThreadedEvent<EventArgs>.Event), UserLoginHandler);
        }

        /// <summary>
        /// Each login builds fresh per-user controllers bound to the current user and registers the
        /// operating-procedure and sample controllers with RecordManager. ControllersInitialzed is
        /// raised last, so its subscribers see every one of them already set.
        /// </summary>
        private void UserLoginHandler(object sender, EventArgs e)
        {
            _opController = new OpController(_database, _eventController, _signaturesController)
            {
                CurrentUser = CurrentUser,
            };
            RecordManager.Singleton().Add(_opController);
            _libraryController = new LibraryController(_database, _eventController, CurrentUser, _signaturesController);
            _trainingSetsController = new TrainingSetsController(_database, _eventController, CurrentUser, _signaturesController);
            _sampleController = new SampleController(_database.SampleQuery, _database.SampleSignatureQuery, _eventController, _signaturesController)
            {
                CurrentUser = CurrentUser
            };
            RecordManager.Singleton().Add(_sampleController);
            ControllersInitialzed.Raise();
        }

        private void UserLogoutListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, nameof(ThreadedEvent<EventArgs>.Event), UserLogoutHandler);
        }

        /// <summary>
        /// Unregisters the two RecordManager entries added at login and drops the library,
        /// training-set and operating-procedure controllers. The sample controller field keeps its
        /// instance until the next login replaces it.
        /// </summary>
        private void UserLogoutHandler(object sender, EventArgs e)
        {
            RecordManager.Singleton().Remove(_opController);
            RecordManager.Singleton().Remove(_sampleController);
            _libraryController = null;
            _trainingSetsController = null;
            _opController = null;
        }

        public bool HasValidConnection
        {
            get
            {
                return _hasValidConnection;
            }
            // Raises DatabaseConnectionChanged on every assignment, even when the value does not
            // change. The constructor's assignments happen before any handler can subscribe.
            private set
            {
                _hasValidConnection = value;
                DatabaseConnectionChanged.RaiseInvoked();
            }
        }

        public VersionInfo GetVersionInfo(int id)
        {
            return _database.VersionInfoQuery.Get(id);
        }

        /// <summary>
        /// Subscribes weakly, so the external source does not keep this controller alive. Each
        /// raise resets the system-configuration timer, and the reset is skipped when that
        /// controller is unavailable.
        /// </summary>
        public void ResetTimerListener(EventSource source)
        {
            WeakEventManager<EventSource, EventArgs>.AddHandler(source, nameof(EventSource.Event), ResetTimerHandler);
        }

        private void ResetTimerHandler(object sender, EventArgs e)
        {
            this.SystemConfigurationController?.ResetTimer();
        }
    }
}
