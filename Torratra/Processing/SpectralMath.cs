using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.DataTypes;

namespace Torratra.Processing
{
    /// <summary>
    /// The spectral arithmetic that the processing, library and view code share.
    /// </summary>
    public static class SpectralMath
    {
        /// <summary>
        /// Returns the first <paramref name="count" /> intensities with their background removed: the mask baseline of
        /// <see cref="SpectralConvert.Baseline" /> over a window of <paramref name="width" /> points, on whole counts.
        /// </summary>
        public static List<float> Baseline(List<float> intensities, int count, int width = 115)
        {
            // Only the first count intensities are used. A count above the list's length takes
            // them all.
            SpectralConvert.Convert(intensities.Take(count).ToList(), out List<int> counts);
            return SpectralConvert.Baseline(counts, width).Select(x => (float)x).ToList();
        }

        /// <summary>
        /// Returns the spectrum's intensities with their background removed (<see cref="Baseline" /> over a window
        /// of <paramref name="maxNumIt" /> points), raised by <paramref name="corr" />.
        /// </summary>
        public static List<float> BaselineSpectrumItem(SpectrumItem item, int maxNumIt, int corr)
        {
            // corr is added after the background is removed, so it shifts the result.
            return Baseline(item.Intensities, item.IntensitiesCount, maxNumIt).Select(x => x + corr).ToList();
        }

        /// <summary>
        /// Returns the intensities scaled to a maximum of 1.
        /// </summary>
        public static List<double> Normalize(List<float> intensities)
        {
            return SpectralConvert.Normalize(intensities.Select(x => (double)x).ToList());
        }

        /// <summary>
        /// Returns the absorbance of a sample against a reference, point by point: log10(reference / sample).
        /// </summary>
        public static List<float> Absorbance(List<float> sample, List<float> reference)
        {
            // Zip stops at the shorter list. For example, a reference of 100 over a sample of 10
            // gives 1. A zero sample point gives +∞ and both zero give NaN.
            return sample.Zip(reference, (s, r) => (float)Math.Log10(r / s)).ToList();
        }

        public static int GetMinimum(int first, int second)
        {
            return Math.Min(first, second);
        }
    }
}
