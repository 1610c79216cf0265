using System;

namespace Torratra.DataTypes.Records
{
    /// <summary>
    /// A store of samples (the compliance database registers one with <see cref="RecordManager" />).
    /// </summary>
    public interface ISpectrumRecord
    {
        string BasePath { get; set; }

        bool Save(Sample.Sample sample, bool isImport = false, bool isRevert = false, int oldVersion = 0);

        /// <summary>
        /// RecordManager treats null as not found and tries the next store.
        /// </summary>
        Sample.SampleAdapter Load(Guid sampleId);
    }
}
