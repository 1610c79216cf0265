using System;

namespace Torratra.DataTypes.Library
{
    /// <summary>
    /// A library sample as the instrument's library file describes it (JSON); its intensities follow it as floats.
    /// </summary>
    public class LibrarySampleDevice
    {
        public LibrarySampleDevice()
        {
        }

        /// <summary>
        /// Copies only the fields the library file holds; AddDataToInstrument uses this to
        /// serialize a sample without its Id, Processed bits or intensities.
        /// </summary>
        public LibrarySampleDevice(LibrarySampleDevice sample)
        {
            SampleId = sample.SampleId;
            Name = sample.Name;
            FirstWavenumber = sample.FirstWavenumber;
            ResolutionFactor = sample.ResolutionFactor;
            IntensitiesCount = sample.IntensitiesCount;
        }

        public Guid SampleId { get; set; }

        public string Name { get; set; }

        public int FirstWavenumber { get; set; }

        public int ResolutionFactor { get; set; }

        public int IntensitiesCount { get; set; }
    }
}
