/*
 * Base for operating procedure stores. Static helpers turn an OperatingProcedure into text and
 * back through JsonTools, and derived classes supply archiving, existence checks, loading all or
 * one version, and saving the current procedure.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Torratra.Common;
using Torratra.DataTypes.Enums;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.DataTypes.Records
{
    public abstract class OpRecordBase : RecordBase, IOpRecord
    {
        protected OpRecordBase()
        {
            AccessType = RecordAccessTypes.Unknown;
        }

        /// <summary>
        /// Responsible to create data stream that will be saved to disk
        /// </summary>
        public static string AsText(OperatingProcedure data)
        {
            return JsonTools.Serialize(data);
        }

        /// <summary>
        /// Deserializes the text into an OperatingProcedure and wraps it in an OpAdapter with the
        /// two Guid lists and the sync flag. LazyLoad instead wraps a DbOperatingProcedure as
        /// given, with no deserialization here.
        /// </summary>
        public static OpAdapter AsObject(string data, List<Guid> levelOne, List<Guid> levelTwo, bool sync)
        {
            return new OpAdapter(JsonTools.Deserialize<OperatingProcedure>(data), levelOne, levelTwo) { Sync = sync };
        }

        public static OpAdapter LazyLoad(DbOperatingProcedure dbop, List<Guid> levelOne, List<Guid> levelTwo, bool sync)
        {
            return new OpAdapter(dbop, levelOne, levelTwo) { Sync = sync };
        }

        public abstract bool Archive(Guid opGuid, int version);

        public abstract bool OperatingProcedureExists(Guid opGuid);

        public abstract List<OpAdapter> GetAll();

        public abstract OpAdapter Load(Guid opGuid, int version, bool createNew);

        public abstract bool SaveCurrent(EventAction action, int oldVersion = 0);
    }
}
