/*
 * Base for spectrum stores. Protected helpers turn a Sample into JSON text and back through
 * JsonTools, and derived classes implement Save and Load.
 */
using System.Collections.Generic;
using Torratra.Common;
using Torratra.DataTypes.Enums;
using Torratra.DataTypes.Sample;

namespace Torratra.DataTypes.Records
{
    public abstract class SpectrumRecordBase : RecordBase, ISpectrumRecord
    {
        protected SpectrumRecordBase()
        {
            AccessType = RecordAccessTypes.Unknown;
            // Both format lists are get-only but start empty and stay mutable, so derived classes
            // fill them in place.
            SupportedFormats = new List<SpectrumDataFormats>();
            CurrentFormats = new List<SpectrumDataFormats>();
        }

        protected static string AsText(Sample.Sample sample)
        {
            return JsonTools.Serialize(sample);
        }

        protected static Sample.Sample AsObject(string data)
        {
            return JsonTools.Deserialize<Sample.Sample>(data);
        }

        public List<SpectrumDataFormats> SupportedFormats { get; }

        public List<SpectrumDataFormats> CurrentFormats { get; }

        /// <summary>
        /// isImport, isRevert and oldVersion default to false, false and 0, so a plain Save(sample)
        /// call needs none of them.
        /// </summary>
        public abstract bool Save(Sample.Sample sample, bool isImport = false, bool isRevert = false, int oldVersion = 0);

        public abstract SampleAdapter Load(System.Guid sampleId);
    }
}
