using System;
using System.Collections.Generic;
using Torratra.DataTypes.OperatingProcedures;

namespace Torratra.DataTypes.Records
{
    /// <summary>
    /// A store of operating procedures (the compliance database registers one with <see cref="RecordManager" />).
    /// </summary>
    public interface IOpRecord
    {
        /// <summary>
        /// RecordManager passes EventAction.OperatingProcedureSaved and leaves oldVersion at 0.
        /// </summary>
        bool SaveCurrent(EventAction action, int oldVersion = 0);

        bool OperatingProcedureExists(Guid opGuid);

        /// <summary>
        /// RecordManager passes createNew false and treats null as not found in this store.
        /// </summary>
        OpAdapter Load(Guid opGuid, int version, bool createNew);

        List<OpAdapter> GetAll();

        bool Archive(Guid opGuid, int version);
    }
}
