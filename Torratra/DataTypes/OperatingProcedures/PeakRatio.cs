/*
 * Holds a pair of peak locations and the list of Region values expected for their ratio. Copy
 * overwrites all three properties from another PeakRatio.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Torratra.Common;

namespace Torratra.DataTypes.OperatingProcedures
{
    public class PeakRatio
    {
        /// <summary>
        /// There is no parameterless constructor, so every instance needs both locations and a
        /// list. The list reference is stored as passed.
        /// </summary>
        public PeakRatio(float peakOneLocation, float peakTwoLocation, List<Region> expectedRatios)
        {
            PeakOneLocation = peakOneLocation;
            PeakTwoLocation = peakTwoLocation;
            ExpectedRatios = expectedRatios;
        }

        public float PeakOneLocation { get; set; }

        public float PeakTwoLocation { get; set; }

        public List<Region> ExpectedRatios { get; set; }

        /// <summary>
        /// Copy Peak Ratio
        /// </summary>
        /// <param name="oldPeakRatio">Old Peak Ratio</param>
        public void Copy(PeakRatio oldPeakRatio)
        {
            // Requires a non-null source. Each property passes through CloneObject, the list as a
            // whole.
            PeakOneLocation = oldPeakRatio.PeakOneLocation.CloneObject<float>();
            PeakTwoLocation = oldPeakRatio.PeakTwoLocation.CloneObject<float>();
            ExpectedRatios = oldPeakRatio.ExpectedRatios.CloneObject<List<Region>>();

        }
    }
}
