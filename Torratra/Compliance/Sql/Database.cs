/*
 * Opens the database through an injected connection and builds one query object per table, all
 * sharing that connection. The signature queries also get EventsQuery. A new database is seeded
 * with initial version, users, event and configuration rows. An existing one whose stored version
 * is below the initial version has its schema updated and its version row rewritten. If connecting
 * or seeding fails, the connection is dropped and IsConnected reports false.
 */
using System.Security.Cryptography.X509Certificates;
using Torratra.Compliance.SQL;

namespace Torratra.Compliance.Sql
{
  public class DatabaseManager
  {
    private readonly IDatabaseConnection _dbConnection;
    private readonly string _logger = "Torratra.Compliance.DatabaseManager";

    public DatabaseManager(IDatabaseConnection dbConnection)
    {
      _dbConnection = dbConnection;
      // Query objects are built only after a successful connect; otherwise every query property
      // stays null.
      if (_dbConnection.Connect())
      {
        EventsQuery = new EventsQuery(_dbConnection);
        LibraryQuery = new LibraryQuery(_dbConnection);
        // The library, training and procedure signature queries are given the shared EventsQuery
        // instance.
        LibSignatureQuery = new LibSignatureQuery(_dbConnection, EventsQuery);
        TrainingQuery = new TrainingQuery(_dbConnection);
        TrainingSignatureQuery = new TrainingSignatureQuery(dbConnection, EventsQuery);
        UsersQuery = new UsersQuery(_dbConnection);
        VersionInfoQuery = new VersionInfoQuery(_dbConnection);
        SystemConfigurationQuery = new SystemConfigurationQuery(_dbConnection);
        SampleQuery = new SampleQuery(_dbConnection);
        OperatingProcedureQuery = new OperatingProcedureQuery(_dbConnection);
        SampleSignatureQuery = new SampleSignatureQuery(_dbConnection);
        OpSignatureQuery = new OpSignatureQuery(_dbConnection, EventsQuery);
        SstQuery = new SstQuery(_dbConnection);
        LicenseLibraryQuery = new LicenseLibraryQuery(_dbConnection);
        AuditVersionsQuery = new AuditVersionsQuery(_dbConnection);
        // Seeding runs only on a newly created database. A failed seed disconnects, and the query
        // objects built above keep their connection reference.
        if (_dbConnection.IsNew)
        {
          if (!ConfigureInitialDatabase())
          {
            _dbConnection.Disconnect();
            _dbConnection = null;
          }
        }
        else
        {
          // The version row with id 0 holds the database's schema version.
          var dbVersion = VersionInfoQuery.Get(0);
          var currentDbVersion = new System.Version(dbVersion.Major, dbVersion.Minor, dbVersion.Revision);
          var initialDbVersion = new System.Version(SqlStrings.InitialDatabaseVersion.Major,
            SqlStrings.InitialDatabaseVersion.Minor, SqlStrings.InitialDatabaseVersion.Revision);
          // Compared as System.Version, so 1.2.0 is below 1.10.0. Only databases older than the
          // initial version are upgraded, and the version row is then saved to match it.
          if (currentDbVersion < initialDbVersion)
          {
            _dbConnection.UpdateSchema();
            dbVersion.Major = SqlStrings.InitialDatabaseVersion.Major;
            dbVersion.Minor = SqlStrings.InitialDatabaseVersion.Minor;
            dbVersion.Revision = SqlStrings.InitialDatabaseVersion.Revision;
            dbVersion.Name = SqlStrings.InitialDatabaseVersion.Name;
            dbVersion.Description = SqlStrings.InitialDatabaseVersion.Description;
            VersionInfoQuery.SaveFlush(dbVersion);
          }
        }
      }
      else
      {
        // On a failed connect the connection is still disconnected before being dropped.
        _dbConnection.Disconnect();
        _dbConnection = null;
      }
    }

    public UsersQuery UsersQuery { get; }
    public VersionInfoQuery VersionInfoQuery { get; }
    public EventsQuery EventsQuery { get; }        
    public LibraryQuery LibraryQuery { get; private set; }
    public LibSignatureQuery LibSignatureQuery { get; private set; }
    public TrainingSignatureQuery TrainingSignatureQuery { get; private set; }
    public TrainingQuery TrainingQuery { get; private set; }
    public OpSignatureQuery OpSignatureQuery { get; private set; }
    public SampleSignatureQuery SampleSignatureQuery { get; private set; }
    public SampleQuery SampleQuery { get; private set; }
    public SystemConfigurationQuery SystemConfigurationQuery { get; private set; }
    public OperatingProcedureQuery OperatingProcedureQuery { get; private set; }
    public SstQuery SstQuery { get; private set; }
    public LicenseLibraryQuery LicenseLibraryQuery { get; set; }
    public AuditVersionsQuery AuditVersionsQuery { get; set; }

    /// <summary>
    /// Checks for null first, because a failed constructor sets the connection to null.
    /// </summary>
    public bool IsConnected => _dbConnection != null && _dbConnection.IsConnected;

    /// <summary>
    /// Does nothing when not connected.
    /// </summary>
    public void Flush()
    {
      if (IsConnected)
      {
        _dbConnection.Flush();
      }
    }

    /// <summary>
    /// The adds run in order and stop at the first one that returns false. Rows already added are
    /// not removed.
    /// </summary>
    private bool ConfigureInitialDatabase()
    {
      return VersionInfoQuery.Add(SqlStrings.InitialDatabaseVersion) &&
             UsersQuery.Add(SqlStrings.InitialAdminUser) &&
             UsersQuery.Add(SqlStrings.SystemUser) &&
             EventsQuery.Add(SqlStrings.InitialDatabaseEvent) &&
             SystemConfigurationQuery.Add(SqlStrings.InitialPasswordConfiguration()) &&
             SystemConfigurationQuery.Add(SqlStrings.InitialSignatureConfiguration());
    }
  }
}
