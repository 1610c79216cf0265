/*
 * Defines the archived forms of a library, an operating procedure and a training set. Each copying
 * constructor takes the live record's id, version, name, a timestamp and its JSON. None of them
 * sets EventId or Comment, so the caller assigns these before the record is stored under the event
 * that replaced it.
 */
using System;
using Torratra.Compliance.ORM.VirtualObjects;

namespace Torratra.DataTypes.VirtualObjects
{
    /// <summary>
    /// An earlier version of a library, kept under the event that replaced it.
    /// </summary>
    public class DbArchiveLibrary
    {
        public DbArchiveLibrary()
        {
        }

        public DbArchiveLibrary(DbLibrary library)
        {
            LibraryId = library.LibraryId;
            Version = library.Version;
            Name = library.Name;
            // The library's Modified time becomes the archive's Created, so Created here means
            // when this version was last changed.
            Created = library.Modified;
            Json = library.Json;
        }

        /// <summary>
        /// No constructor sets this; it ties the archive to the event that replaced the library.
        /// </summary>
        public virtual Guid EventId { get; set; }

        public virtual Guid LibraryId { get; set; }

        public virtual int Version { get; set; }

        public virtual string Name { get; set; }

        public virtual long Created { get; set; }

        public virtual string Json { get; set; }

        public virtual string Comment { get; set; }
    }

    /// <summary>
    /// An earlier version of an operating procedure, kept under the event that replaced it.
    /// </summary>
    public class DbArchivedOp
    {
        public DbArchivedOp()
        {
        }

        public DbArchivedOp(DbOperatingProcedure op)
        {
            OperatingProcedureId = op.OperatingProcedureId;
            Version = op.Version;
            Name = op.Name;
            // Unlike the library and training archives, this copies the procedure's Created time
            // rather than a modified time.
            Created = op.Created;
            Json = op.Json;
        }

        public virtual Guid EventId { get; set; }

        public virtual Guid OperatingProcedureId { get; set; }

        public virtual int Version { get; set; }

        public virtual string Name { get; set; }

        public virtual long Created { get; set; }

        public virtual string Json { get; set; }

        public virtual string Comment { get; set; }
    }

    /// <summary>
    /// An earlier version of a training set, kept under the event that replaced it.
    /// </summary>
    public class DbArchiveTraining
    {
        public DbArchiveTraining()
        {
        }

        public DbArchiveTraining(DbTraining training)
        {
            TrainingId = training.TrainingId;
            Version = training.Version;
            Name = training.Name;
            // As with libraries, the training set's Modified time becomes Created.
            Created = training.Modified;
            Json = training.Json;
            // The training archive also keeps ModelJson next to Json, so both parts of the
            // training set are saved.
            ModelJson = training.ModelJson;
        }

        public virtual Guid EventId { get; set; }

        public virtual Guid TrainingId { get; set; }

        public virtual int Version { get; set; }

        public virtual string Name { get; set; }

        public virtual long Created { get; set; }

        public virtual string Json { get; set; }

        public virtual string ModelJson { get; set; }

        public virtual string Comment { get; set; }
    }
}
