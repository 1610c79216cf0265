/*
 * Converts a Library to and from two stored row types, DbLibrary and DbTraining, whose Json field
 * holds the whole library serialized. Reading back deserializes that Json and takes Version from
 * the row. SyncLibrary bumps the version on both objects before reserializing, so the stored Json
 * carries the new number.
 */
using System;

using Torratra.DataTypes.Library;
using Torratra.DataTypes.VirtualObjects;
using Torratra.Common;

namespace Controllers
{
	public static class LibraryExtension
	{
		#region methods
		public static Library ToLibrary(this DbLibrary dbLibrary)
		{
			Library library = null;
			// Returns null when Json is null or empty, so callers must handle a null library.
			if (!String.IsNullOrEmpty(dbLibrary.Json))
			{
				library = JsonTools.Deserialize<Library>(dbLibrary.Json);
			}
			if (library != null)
				library.Version = dbLibrary.Version;
			return library;
		}

		public static Library ToLibrary(this Torratra.Compliance.ORM.VirtualObjects.DbTraining dbTraining)
		{
			Library library = null;
			if (!String.IsNullOrEmpty(dbTraining.Json))
			{
				library = JsonTools.Deserialize<Library>(dbTraining.Json);
			}
			if (library != null)
				library.Version = dbTraining.Version;
			return library;
		}

		public static DbLibrary ToDbLibrary(this Library library)
		{
			DbLibrary dbLibrary = new DbLibrary();
			// The id is written both to the row and to its Data object.
			dbLibrary.Data.LibraryId = dbLibrary.LibraryId = library.Id;
			dbLibrary.EventId = Guid.Empty;
			dbLibrary.Name = library.Name;
			dbLibrary.Version = library.Version;
			dbLibrary.Created = library.ComplianceMetaData.Created;
			dbLibrary.Modified = library.ComplianceMetaData.LastModified;
			// Holds the sample count as text; for example, three samples give "3".
			dbLibrary.ResultTable = library.Samples.Count.ToString();
			dbLibrary.Json = JsonTools.Serialize<Library>(library);
			return dbLibrary;
		}

		public static Torratra.Compliance.ORM.VirtualObjects.DbTraining ToDbTraining(this Library library)
		{
			Torratra.Compliance.ORM.VirtualObjects.DbTraining dbTraining = new Torratra.Compliance.ORM.VirtualObjects.DbTraining();
			dbTraining.Data.TrainingId = dbTraining.TrainingId = library.Id;
			dbTraining.EventId = Guid.Empty;
			dbTraining.Name = library.Name;
			dbTraining.Version = library.Version;
			dbTraining.Created = library.ComplianceMetaData.Created;
			dbTraining.Modified = library.ComplianceMetaData.LastModified;
			dbTraining.Json = JsonTools.Serialize<Library>(library);
			// The model text is copied as-is rather than serialized like the library.
			dbTraining.ModelJson = library.TrainingSetModel;
			return dbTraining;
		}

		public static DbLibrary SyncLibrary(this DbLibrary dbLibrary, Library library)
		{
			// The version is incremented before serializing so the Json matches the row; for
			// example, row version 4 makes both 5.
			dbLibrary.Version = library.Version = dbLibrary.Version + 1;
			dbLibrary.Modified = new GlobalDateTime(true).UnixTime;
			dbLibrary.Json = JsonTools.Serialize<Library>(library);
			return dbLibrary;
		}

		public static Torratra.Compliance.ORM.VirtualObjects.DbTraining SyncLibrary(this Torratra.Compliance.ORM.VirtualObjects.DbTraining dbTraining, Library library)
		{
			dbTraining.Version = library.Version = dbTraining.Version + 1;
			dbTraining.Modified = new GlobalDateTime(true).UnixTime;
			dbTraining.Json = JsonTools.Serialize<Library>(library);
			return dbTraining;
		}
		#endregion
	}
}
