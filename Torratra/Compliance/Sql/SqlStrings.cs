/*
 * Supplies the fixed values for setting up the compliance database: the folder it lives in, its
 * file names and password, the first version record, event and users, the default configurations,
 * and the SQL that builds its tables. Members that return objects or lists build new instances on
 * each call, so callers can change what they get without affecting later reads. A new database is
 * built by running DatabaseTablesCreationString in list order, since each index follows the table
 * it names. UpdateSchema holds only guarded statements, so it can run on an existing database
 * without failing on tables that are already there.
 */
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Resources;
using Torratra.DataTypes;
using Torratra.DataTypes.VirtualObjects;
using System;
using System.Collections.Generic;
using System.IO;
namespace Torratra.Compliance.SQL
{
	public static class SqlStrings
	{
		/// <summary>
		/// Reads the compliance folder from DataLocations.Load() on every call and creates the
		/// folder if it is missing, so the folder exists when the method returns. Only the folder
		/// is returned; the file names are separate properties.
		/// </summary>
		public static string DatabaseLocation()
		{
			string complianceFolder = DataLocations.Load().ComplianceFolder;
			// Directory.CreateDirectory also creates any missing parent folders. The check repeats
			// on every call, so a folder removed while the program runs is created again on the
			// next call.
			if (!Directory.Exists(complianceFolder))
			{
				Directory.CreateDirectory(complianceFolder);
			}
			return complianceFolder;
		}

		/// <summary>
		/// This is only the file name; combine it with DatabaseLocation() to get a full path.
		/// </summary>
		public static string DatabaseFileName => "21cfre.db";

		/// <summary>
		/// The two file names sit side by side, and nothing in this class chooses between them.
		/// </summary>
		public static string DevDatabaseFileName => "BetaTest2.db";

		public static string DatabasePassword => "<database-password>";

		/// <summary>
		/// A new VersionInfo is built on each read, so changes to a returned instance don't carry
		/// over to the next read.
		/// </summary>
		public static VersionInfo InitialDatabaseVersion
		{
			get
			{
				return new VersionInfo(0, 1, 4, 2, "Mira Cal 21CFR", "The Database as of MiraCal version 3.1.16 second release.");
			}
		}

		/// <summary>
		/// A new event is built on each read. It is tagged as a tool-control
		/// database-initialization event, its two text arguments are empty, and its last argument
		/// comes from the resource string ComplianceWpfStrings.InitDb.
		/// </summary>
		public static DbEvents InitialDatabaseEvent => new DbEvents(EventType.ToolControl, EventAction.DatabaseInitialization, "", string.Empty, ComplianceWpfStrings.InitDb);

		/// <summary>
		/// The user gets the result of Sha1Key.GetHash rather than the password text. Because the
		/// property is expression-bodied, the hash is computed again on every read.
		/// </summary>
		public static DbUser SystemUser => new DbUser("system", "System", Sha1Key.GetHash("<system-user-password>"), -1);

		/// <summary>
		/// Built the same way as SystemUser. The two differ in user name, display name, password
		/// input and the final integer, which is 0 here and -1 there.
		/// </summary>
		public static DbUser InitialAdminUser => new DbUser("admin", "Administrator", Sha1Key.GetHash("<initial-admin-password>"), 0);

		/// <summary>
		/// Returns the statements that bring an existing database up to the current schema. For now
		/// that is exactly the Update_1_4 list, so a later update has to be added here before
		/// existing databases receive it.
		/// </summary>
		public static List<string> UpdateSchema()
		{
			return Update_1_4();
		}

		/// <summary>
		/// Every statement uses IF NOT EXISTS, so the list can run again, including on databases
		/// that already have these tables, without errors. As a result, editing a column list here
		/// never changes a table that already exists. The list adds the DbSst table used for
		/// suitability tests (indexed on Created and DeviceSerialNum), a license-library table, and
		/// a version table keyed by Component, so each component holds one row.
		/// </summary>
		public static List<string> Update_1_4()
		{
			return new List<string>
			{
				"CREATE TABLE if not exists [DbSst] ( [SstId] uniqueidentifier NOT NULL, [Created] long NOT NULL, [DeviceSerialNum] string NOT NULL, [UserName] nvarchar(100) NOT NULL, [Passed] bit NOT NULL, [Json] nvarchar(2147483647) NOT NULL, CONSTRAINT [PK_DbSst] PRIMARY KEY ([SstId]));",
				"CREATE INDEX if not exists  DbSstCreatedIdx ON DbSst (Created); ",
				"CREATE INDEX if not exists  DbSstSerialNumIdx ON DbSst (DeviceSerialNum); ",
				"CREATE TABLE if not exists [DbLicenseLibrary] ( [LibraryId] uniqueidentifier NOT NULL, [Created] long NOT NULL, [LibraryName] string NOT NULL, [VersionNumber] string NOT NULL, CONSTRAINT [PK_DbLicenseLibrary] PRIMARY KEY ([LibraryId]));",
				"CREATE TABLE if not exists [DbAuditVersion] ( [Component] string NOT NULL, [VersionInfo] string NOT NULL, CONSTRAINT [PK_DbAuditVersion] PRIMARY KEY ([Component]));"
			};
		}

		/// <summary>
		/// Builds the full schema for a new database: the base tables first, then the Update_1_4
		/// statements. The base statements lack IF NOT EXISTS, so running this list against a
		/// database that already has these tables fails at the first CREATE TABLE.
		/// </summary>
		public static List<string> DatabaseTablesCreationString()
		{
			// Order matters here, because each CREATE INDEX comes after the CREATE TABLE it refers
			// to. Samples, libraries, training sets and operating procedures each use one layout:
			// a header table with Created and ResultTable, a data table holding the JSON under the
			// same id (at most one row per id), and an archive table keyed by EventId so one item
			// can have many archived versions. Each also has level-one and level-two signature
			// tables of the same shape, with a linker table per level whose own LinkerId key does
			// not stop the same item and signature pair from appearing twice.
			List<string> obj = new List<string>
			{
				"CREATE TABLE [VersionInfo] ( [VersionId] int NOT NULL, [Major] int NOT NULL, [Minor] int NOT NULL, [Revision] int NOT NULL, [Name] nvarchar(20) NOT NULL, [Description] nvarchar(512) NOT NULL, CONSTRAINT [PK_VersionInfo] PRIMARY KEY ([VersionId]));",
				"CREATE TABLE [Users] ( [UserId] uniqueidentifier NOT NULL, [UserName] nvarchar(100) NOT NULL, [FullName] nvarchar(100) NOT NULL, [Password] nvarchar(100) NOT NULL, [GroupId] int NOT NULL, [Enabled] bit NOT NULL, [Created] long NOT NULL, [LastLogin] long NOT NULL, [PasswordChanged] long NOT NULL, [ChangePassword] bit NOT NULL,[PasswordFailCount] int NOT NULL, [RsaXmlParameters] string NOT NULL, [RecentPasswords] string[] NOT NULL, CONSTRAINT [PK_DbUser] PRIMARY KEY ([UserId]));",
				"CREATE TABLE [Events] ( [EventId] uniqueidentifier NOT NULL, [Type] int NOT NULL, [Action] int NOT NULL, [Created] long NOT NULL, [UserId] nvarchar(100) NOT NULL, [DeviceSerialNum] nvarchar(32) NOT NULL, [Details] nvarchar(256) NOT NULL, CONSTRAINT [PK_DbEvents] PRIMARY KEY ([EventId]));",
				"CREATE TABLE [SystemConfiguration] ( [Id] int NOT NULL, [ConfigurationJson] string NOT NULL, CONSTRAINT [PK_SystemConfiguration] PRIMARY KEY ([Id]));",
				"CREATE INDEX EventUserHistoryIdx ON Events (UserId, Created, Action);",
				"CREATE INDEX DeviceHistoryIdx ON Events (DeviceSerialNum, Created, Action, UserId); ",
				"CREATE INDEX EventHistoryIdx ON Events (Created);",
				"CREATE TABLE [DbSample] ( [SampleId] uniqueidentifier NOT NULL,  [EventId] uniqueidentifier NOT NULL, [Name] nvarchar(255) NOT NULL, [Version] int NOT NULL, [ResultTable] string NOT NULL, [Created] long NOT NULL , [Modified] long NOT NULL , [DeviceSerialNum] string NOT NULL, CONSTRAINT [PK_DbSample] PRIMARY KEY ([SampleId]));",
				"CREATE TABLE [DbSampleData] ( [SampleId] uniqueidentifier NOT NULL, [Json] nvarchar(2147483647) NOT NULL, CONSTRAINT [PK_DbSampleData] PRIMARY KEY ([SampleId]));",
				"CREATE TABLE [DbArchivedSample] ([EventId] uniqueidentifier NOT NULL, [SampleId] identifier NOT NULL, [Version] int NOT NULL, [Name] string NOT NULL, [Created] long NOT NULL, [Comment] string NOT NULL, CONSTRAINT [PK_DbArchivedSample] PRIMARY KEY ([EventId]));",
				"CREATE TABLE [DbArchiveSampleData] ([EventId] uniqueidentifier NOT NULL, [SampleId] identifier NOT NULL, [Json] nvarchar(2147483647) NOT NULL, CONSTRAINT [PK_DbArchiveSampleData] PRIMARY KEY ([EventId]));",
				"CREATE TABLE [DbSampleLevelOneSignature] ( [SignatureId] uniqueidentifier NOT NULL, [Level] int NOT NULL, [Created] long NOT NULL, [EventId] uniqueidentifier NOT NULL, [User] uniqueidentifier NOT NULL, [UserName] string NOT NULL, [Reason] string NOT NULL, [Comment] string NOT NULL, [SignedHashValue] byte[] NOT NULL, [RsaXmlParameters] string NOT NULL, CONSTRAINT [Pk_DbSampleLevelOneSignature] PRIMARY KEY ([SignatureId]));",
				"CREATE TABLE [DbSampleLevelTwoSignature] ( [SignatureId] uniqueidentifier NOT NULL, [Level] int NOT NULL, [Created] long NOT NULL, [EventId] uniqueidentifier NOT NULL, [User] uniqueidentifier NOT NULL, [UserName] string NOT NULL, [Reason] string NOT NULL, [Comment] string NOT NULL, [SignedHashValue] byte[] NOT NULL, [RsaXmlParameters] string NOT NULL, CONSTRAINT [Pk_DbSampleLevelTwoSignature] PRIMARY KEY ([SignatureId]));",
				"CREATE TABLE [SampleSignatureOneLinker] ([LinkerId] INTEGER PRIMARY KEY , [SampleId] uniqueidentifier NOT NULL, [SignatureId] uniqueidentifier NOT NULL );",
				"CREATE TABLE [SampleSignatureTwoLinker] ([LinkerId] INTEGER PRIMARY KEY , [SampleId] uniqueidentifier NOT NULL, [SignatureId] uniqueidentifier NOT NULL );",
				"CREATE INDEX SamplesIdx ON DbSample (Created, DeviceSerialNum);",
				"CREATE INDEX SamplesSortIdx ON DbSample (Name, Created);",
				"CREATE INDEX SampleLevelOneSignatureIdx ON DbSampleLevelOneSignature (SignatureId, User) ;",
				"CREATE INDEX SampleSignatureOneLinkerIdx ON SampleSignatureOneLinker (SampleId, SignatureId) ;",
				"CREATE INDEX SampleLevelTwoSignatureIdx ON DbSampleLevelTwoSignature (SignatureId, User) ;",
				"CREATE INDEX SampleSignatureTwoLinkerIdx ON SampleSignatureTwoLinker (SampleId, SignatureId) ;",
				"CREATE TABLE [DbLibrary] ( [LibraryId] uniqueidentifier NOT NULL, [EventId] uniqueidentifier NOT NULL, [Name] nvarchar(100) NOT NULL, [Version] int NOT NULL, [Modified] long NOT NULL, [Created] long NOT NULL, [ResultTable] string NOT NULL, CONSTRAINT [Pk_DbLibrary] PRIMARY KEY ([LibraryId]));",
				"CREATE TABLE [DbLibraryData] ([LibraryId] uniqueidentifier NOT NULL, [Json] string NOT NULL, CONSTRAINT [PK_DbLibraryData] PRIMARY KEY ([LibraryId]));",
				"CREATE TABLE [DbArchivedLibrary] ([EventId] uniqueidentifier NOT NULL, [LibraryId] identifier NOT NULL, [Version] int NOT NULL, [Name] string NOT NULL, [Created] long NOT NULL, [Comment] string NOT NULL, [Json] string NOT NULL, CONSTRAINT [PK_DbArchivedLibrary] PRIMARY KEY ([EventId]));",
				"CREATE TABLE [LibraryLevelOneSignatures] ( [SignatureId] uniqueidentifier NOT NULL, [Level] int NOT NULL, [Created] long NOT NULL, [EventId] uniqueidentifier NOT NULL, [User] uniqueidentifier NOT NULL, [UserName] string NOT NULL, [Reason] string NOT NULL, [Comment] string NOT NULL, [SignedHashValue] byte[] NOT NULL,  [RsaXmlParameters] string NOT NULL,  CONSTRAINT [Pk_DbLibraryLevelOneSignature] PRIMARY KEY ([SignatureId]));",
				"CREATE TABLE [LibraryLevelTwoSignatures] ( [SignatureId] uniqueidentifier NOT NULL, [Level] int NOT NULL, [Created] long NOT NULL, [EventId] uniqueidentifier NOT NULL, [User] uniqueidentifier NOT NULL, [UserName] string NOT NULL, [Reason] string NOT NULL, [Comment] string NOT NULL, [SignedHashValue] byte[] NOT NULL,  [RsaXmlParameters] string NOT NULL,  CONSTRAINT [Pk_DbLibraryLevelTwoSignature] PRIMARY KEY ([SignatureId]));",
				"CREATE TABLE [LibrarySignatureOneLinker] ([LinkerId] INTEGER PRIMARY KEY , [LibraryId] uniqueidentifier NOT NULL, [SignatureId] uniqueidentifier NOT NULL );",
				"CREATE TABLE [LibrarySignatureTwoLinker] ([LinkerId] INTEGER PRIMARY KEY , [LibraryId] uniqueidentifier NOT NULL, [SignatureId] uniqueidentifier NOT NULL );",
				"CREATE INDEX LibraryIdx ON DbLibrary (Created);",
				"CREATE INDEX LibraryNameIdx ON DbLibrary (Name);",
				"CREATE INDEX LibraryLevelOneSignaturesIdx ON LibraryLevelOneSignatures (SignatureId, User) ;",
				"CREATE INDEX LibrarySignatureOneLinkerIdx ON LibrarySignatureOneLinker (LibraryId, SignatureId) ;",
				"CREATE INDEX LibraryLevelTwoSignaturesIdx ON LibraryLevelTwoSignatures (SignatureId, User) ;",
				"CREATE INDEX LibrarySignatureTwoLinkerIdx ON LibrarySignatureTwoLinker (LibraryId, SignatureId);",
				"CREATE INDEX ArchivedLibraries ON DbArchivedLibrary (LibraryId, Version);",
				"CREATE INDEX ArchivedLibrariesSearchDate ON DbArchivedLibrary (Created);",
				"CREATE INDEX ArchivedLibrariesSearchName ON DbArchivedLibrary (Name, Version);",
				"CREATE TABLE [DbTraining] ( [TrainingId] uniqueidentifier NOT NULL, [EventId] uniqueidentifier NOT NULL, [Name] nvarchar(100) NOT NULL, [Version] int NOT NULL, [Modified] long NOT NULL, [Created] long NOT NULL, [ResultTable] string NOT NULL, CONSTRAINT [Pk_DbTraining] PRIMARY KEY ([TrainingId]));",
				"CREATE TABLE [DbTrainingData] ([TrainingId] uniqueidentifier NOT NULL, [Json] string NOT NULL, [ModelJson] string NOT NULL, CONSTRAINT [PK_DbTrainingData] PRIMARY KEY ([TrainingId]));",
				"CREATE TABLE [DbArchivedTraining] ([EventId] uniqueidentifier NOT NULL, [TrainingId] identifier NOT NULL, [Version] int NOT NULL, [Name] string NOT NULL, [Created] long NOT NULL, [Comment] string NOT NULL, [Json] string NOT NULL, [ModelJson] string NOT NULL, CONSTRAINT [PK_DbArchivedTraining] PRIMARY KEY ([EventId]));",
				"CREATE TABLE [TrainingLevelOneSignatures] ( [SignatureId] uniqueidentifier NOT NULL, [Level] int NOT NULL, [Created] long NOT NULL, [EventId] uniqueidentifier NOT NULL, [User] uniqueidentifier NOT NULL, [UserName] string NOT NULL, [Reason] string NOT NULL, [Comment] string NOT NULL, [SignedHashValue] byte[] NOT NULL,  [RsaXmlParameters] string NOT NULL,  CONSTRAINT [Pk_DbTrainingLevelOneSignature] PRIMARY KEY ([SignatureId]));",
				"CREATE TABLE [TrainingLevelTwoSignatures] ( [SignatureId] uniqueidentifier NOT NULL, [Level] int NOT NULL, [Created] long NOT NULL, [EventId] uniqueidentifier NOT NULL, [User] uniqueidentifier NOT NULL, [UserName] string NOT NULL, [Reason] string NOT NULL, [Comment] string NOT NULL, [SignedHashValue] byte[] NOT NULL,  [RsaXmlParameters] string NOT NULL,  CONSTRAINT [Pk_DbTrainingLevelTwoSignature] PRIMARY KEY ([SignatureId]));",
				"CREATE TABLE [TrainingSignatureOneLinker] ([LinkerId] INTEGER PRIMARY KEY , [TrainingId] uniqueidentifier NOT NULL, [SignatureId] uniqueidentifier NOT NULL );",
				"CREATE TABLE [TrainingSignatureTwoLinker] ([LinkerId] INTEGER PRIMARY KEY , [TrainingId] uniqueidentifier NOT NULL, [SignatureId] uniqueidentifier NOT NULL );",
				"CREATE INDEX TrainingIdx ON DbTraining (Created);",
				"CREATE INDEX TrainingNameIdx ON DbTraining (Name);",
				"CREATE INDEX TrainingLevelOneSignaturesIdx ON TrainingLevelOneSignatures (SignatureId, User) ;",
				"CREATE INDEX TrainingSignatureOneLinkerIdx ON TrainingSignatureOneLinker (TrainingId, SignatureId) ;",
				"CREATE INDEX TrainingLevelTwoSignaturesIdx ON TrainingLevelTwoSignatures (SignatureId, User) ;",
				"CREATE INDEX TrainingSignatureTwoLinkerIdx ON TrainingSignatureTwoLinker (TrainingId, SignatureId);",
				"CREATE INDEX ArchivedTraining ON DbArchivedTraining (TrainingId, Version);",
				"CREATE INDEX ArchivedTrainingSearchDate ON DbArchivedTraining (Created);",
				"CREATE INDEX ArchivedTrainingSearchName ON DbArchivedTraining (Name, Version);",
				"CREATE TABLE [DbOperatingProcedure] ([OperatingProcedureId] uniqueidentifier NOT NULL, [EventId] uniqueidentifier NOT NULL, [Version] int NOT NULL, [Name] string NOT NULL, [Created] long NOT NULL, [ResultTable] string NOT NULL , [Sync] bool NOT NULL,CONSTRAINT [PK_DbOperatingProcedure] PRIMARY KEY ([OperatingProcedureId]));",
				"CREATE TABLE [DbOperatingProcedureData] ([OperatingProcedureId] uniqueidentifier NOT NULL, [Json] string NOT NULL, CONSTRAINT [PK_DbOperatingProcedureData] PRIMARY KEY ([OperatingProcedureId]));",
				"CREATE TABLE [DbArchivedOp] ([EventId] uniqueidentifier NOT NULL, [OperatingProcedureId] identifier NOT NULL, [Version] int NOT NULL, [Name] string NOT NULL, [Created] long NOT NULL, [Comment] string NOT NULL, [Json] string NOT NULL, CONSTRAINT [PK_DbArchivedOp] PRIMARY KEY ([EventId]));",
				"CREATE TABLE [OpLevelOneSignatures] ( [SignatureId] uniqueidentifier NOT NULL, [Level] int NOT NULL, [Created] long NOT NULL, [EventId] uniqueidentifier NOT NULL, [User] uniqueidentifier NOT NULL, [UserName] string NOT NULL, [Reason] string NOT NULL, [Comment] string NOT NULL, [SignedHashValue] byte[] NOT NULL,  [RsaXmlParameters] string NOT NULL,  CONSTRAINT [Pk_DbOpLevelOneSignature] PRIMARY KEY ([SignatureId]));",
				"CREATE TABLE [OpLevelTwoSignatures] ( [SignatureId] uniqueidentifier NOT NULL, [Level] int NOT NULL, [Created] long NOT NULL, [EventId] uniqueidentifier NOT NULL, [User] uniqueidentifier NOT NULL, [UserName] string NOT NULL, [Reason] string NOT NULL, [Comment] string NOT NULL, [SignedHashValue] byte[] NOT NULL,  [RsaXmlParameters] string NOT NULL,  CONSTRAINT [Pk_DbOpLevelTwoSignature] PRIMARY KEY ([SignatureId]));",
				"CREATE TABLE [OpSignatureOneLinker] ([LinkerId] INTEGER PRIMARY KEY , [OperatingProcedureId] uniqueidentifier NOT NULL, [SignatureId] uniqueidentifier NOT NULL );",
				"CREATE TABLE [OpSignatureTwoLinker] ([LinkerId] INTEGER PRIMARY KEY , [OperatingProcedureId] uniqueidentifier NOT NULL, [SignatureId] uniqueidentifier NOT NULL );",
				"CREATE INDEX OperatingProcedureIdx ON DbOperatingProcedure (Created);",
				"CREATE INDEX OperatingProcedureNameIdx ON DbOperatingProcedure (Name);",
				"CREATE INDEX OpLevelOneSignaturesIdx ON OpLevelOneSignatures (SignatureId, User) ;",
				"CREATE INDEX OpSignatureOneLinkerIdx ON OpSignatureOneLinker (OperatingProcedureId, SignatureId); ",
				"CREATE INDEX OpLevelTwoSignaturesIdx ON OpLevelTwoSignatures (SignatureId, User) ;",
				"CREATE INDEX OpSignatureTwoLinkerIdx ON OpSignatureTwoLinker (OperatingProcedureId, SignatureId);",
				"CREATE INDEX ArchivedOp ON DbArchivedOp (OperatingProcedureId, Version);",
				"CREATE INDEX ArchivedOpSearchDate ON DbArchivedOp (Created);",
				"CREATE INDEX ArchivedOpSearchName ON DbArchivedOp (Name, Version);"
			};
			// Appended last so the Update_1_4 tables are created in the same pass. Because those
			// statements use IF NOT EXISTS, a later UpdateSchema run on this database changes
			// nothing.
			obj.AddRange(Update_1_4());
			return obj;
		}

		/// <summary>
		/// Each call serializes a default-constructed PasswordConfiguration to JSON and wraps it
		/// with the PasswordConfiguration type tag. The seeded settings are therefore whatever that
		/// class's defaults are at the time of the call.
		/// </summary>
		public static SystemConfiguration InitialPasswordConfiguration()
		{
			string configJson = JsonTools.Serialize(new PasswordConfiguration());
			return new SystemConfiguration(SystemConfigurationType.PasswordConfiguration, configJson);
		}

		/// <summary>
		/// Follows the same pattern as InitialPasswordConfiguration, but for the signature
		/// settings.
		/// </summary>
		public static SystemConfiguration InitialSignatureConfiguration()
		{
			string configJson = JsonTools.Serialize(new SignatureConfiguration());
			return new SystemConfiguration(SystemConfigurationType.SignatureConfiguration, configJson);
		}
	}
}
