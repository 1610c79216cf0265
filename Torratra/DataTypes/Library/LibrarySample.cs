using System.Collections.Generic;

namespace Torratra.DataTypes.Library
{
    /// <summary>
    /// A sample of a library, with its intensities.
    /// </summary>
    public class LibrarySample : LibrarySampleDevice
    {
        // The Processed bit that says the intensities are baselined.
        private const int BaselineProcessed = 1;

        public LibrarySample()
        {
            Intensities = new List<float>();
        }

        /// <summary>
        /// Copies the intensities into a new list, so the copy can change them without touching the
        /// source.
        /// </summary>
        public LibrarySample(LibrarySample sample) : base(sample)
        {
            Id = sample.Id;
            Processed = sample.Processed;
            Intensities = new List<float>(sample.Intensities);
        }

        /// <param name="device">The sample as the instrument's library file describes it.</param>
        /// <param name="intensities">The intensities that follow it in the file.</param>
        /// <param name="index">The position of the sample in the file.</param>
        public LibrarySample(LibrarySampleDevice device, List<float> intensities, int index) : base(device)
        {
            // Keeps the given intensities list itself, not a copy.
            Id = index;
            Intensities = intensities;
        }

        /// <summary>
        /// Id is left 0, and Processed gets only the baseline bit; a null OperatingProcedure or
        /// PostProcessing leaves it unset.
        /// </summary>
        public LibrarySample(Sample.Sample sample)
        {
            SampleId = sample.SampleId;
            Name = sample.Name;
            FirstWavenumber = sample.FirstWavenumber;
            ResolutionFactor = sample.ResolutionFactor;
            IntensitiesCount = sample.IntensitiesCount;
            Intensities = new List<float>(sample.Intensities);
            if (sample.OperatingProcedure?.PostProcessing?.Baseline == true)
            {
                Processed |= BaselineProcessed;
            }
        }

        /// <summary>
        /// Gets or sets the position of the sample in its library.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets what was done to the intensities, as bits; bit 1 means baselined.
        /// </summary>
        public int Processed { get; set; }

        public List<float> Intensities { get; set; }
    }
}
