/*
 * Keeps one process-wide registry of spectrum and operating procedure record stores and passes
 * each call on to them. Saves, archives and existence checks call every registered store and AND
 * the results. Loads return the first non-null result in the order the stores were added. Stores
 * are added and removed explicitly, and Add accepts the same store twice.
 */
using System;
using System.Collections.Generic;
using Torratra.Common;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Sample;
using Torratra.DataTypes.Settings;

namespace Torratra.DataTypes.Records
{
    public class RecordManager
    {

        /// <summary>
        /// Created on the first Singleton call and reused after that. The private constructor keeps
        /// other code from creating further instances.
        /// </summary>
        private static RecordManager _recordManager;

        private List<ISpectrumRecord> _spectrumRecords;
        private List<IOpRecord> _operatingProcedureRecords;

        public static RecordManager Singleton()
        {
            return _recordManager ?? (_recordManager = new RecordManager());
        }

        private RecordManager()
        {
            _spectrumRecords = new List<ISpectrumRecord>();
            _operatingProcedureRecords = new List<IOpRecord>();
        }

        public void Add(ISpectrumRecord spectrumRecord)
        {
            _spectrumRecords.Add(spectrumRecord);
        }

        public void Add(IOpRecord opRecord)
        {
            _operatingProcedureRecords.Add(opRecord);
        }

        public void Remove(ISpectrumRecord spectrumRecord)
        {
            _spectrumRecords.Remove(spectrumRecord);
        }

        public void Remove(IOpRecord opRecord)
        {
            _operatingProcedureRecords.Remove(opRecord);
        }

        /// <summary>
        /// Sets the path on spectrum stores only. Operating procedure stores keep their own
        /// BasePath.
        /// </summary>
        public void FileSavePath(string path)
        {
            _spectrumRecords.ForEach(n => { n.BasePath = path; });
        }

        public bool SpectrumSave(Sample.Sample sample)
        {
            // &= does not short-circuit, so every store still saves after one has failed. With no
            // stores registered, the result is true.
            var result = true;
            _spectrumRecords.ForEach(n => { result &= n.Save(sample); });
            return result;
        }

        public bool OperatingProcedureSave(OperatingProcedure op)
        {
            var result = true;
            _operatingProcedureRecords.ForEach(n => {
                result &= n.SaveCurrent(EventAction.OperatingProcedureSaved);
            });
            return result;
        }

        public bool OperatingProcedureExists(Guid opGuid)
        {
            // True only when every store reports the Guid. It is also true when no stores are
            // registered.
            var result = true;
            _operatingProcedureRecords.ForEach(n => { result &= n.OperatingProcedureExists(opGuid); });
            return result;
        }

        public SampleAdapter SpectrumLoad(Guid sampleId)
        {
            SampleAdapter sa = null;
            // Asks the stores in the order they were added and stops at the first non-null sample.
            // Returns null when no store has it.
            foreach (ISpectrumRecord sr in _spectrumRecords)
            {
                sa = sr.Load(sampleId);
                if (sa != null) { break; }
            }

            return sa;
        }

        public OpAdapter OperatingProcedureLoad(Guid opGuid, int version)
        {
            OpAdapter op = null;
            foreach (IOpRecord or in _operatingProcedureRecords)
            {
                op = or.Load(opGuid, version, false);
                if (op != null) { break; }
            }
            return op;
        }

        public List<OpAdapter> OperatingProceduresLoadAll()
        {
            List<OpAdapter> opa = null;
            foreach (IOpRecord or in _operatingProcedureRecords)
            {
                opa = or.GetAll();
                // An empty list counts as a result, so if the first store returns an empty list,
                // the later stores are never asked.
                if (opa != null) { break; }
            }
            return opa;
        }

        public bool ArchiveOperatingProcedure(Guid guid, int version)
        {
            var retval = true;
            // Archives in every store and reports true only if all of them succeeded, or if there
            // are none.
            _operatingProcedureRecords.ForEach(n => { retval &= n.Archive(guid, version); });
            return retval;
        }
    }
}
