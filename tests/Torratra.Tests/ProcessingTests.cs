/*
 * Runs spectral routines on made data with known answers: Gaussian peaks from Peak over flat or
 * sloped backgrounds, wrapped by Spectrum into items starting at 400 cm-1. Each test builds its
 * inputs and calls one family of routines: Savitzky-Golay, baseline and normalisation, SSE,
 * instrument QC, Carron, or spectrum arithmetic and correlation. It then compares the results with
 * values worked out from the made peaks. Peak centres and widths are point indices, so a centre at
 * 600.4 lies between points 600 and 601.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.DataTypes;
using Torratra.Processing;
using Xunit;

namespace Torratra.Tests
{
    /// <summary>
    /// Spectral processing on spectra the tests make: peaks over a background, 1901 points from 400 cm-1.
    /// </summary>
    public class ProcessingTests
    {
        private const int Points = 1901;

        private static double Peak(int i, double center, double height, double sigma)
        {
            // Height is the value at the centre, and sigma is in points, so the width at half
            // height is about 2.355 sigma.
            return height * Math.Exp(-(i - center) * (i - center) / (2 * sigma * sigma));
        }

        private static SpectrumItem Spectrum(Func<int, double> intensity, double integrationTime = 1)
        {
            // IntTime defaults to 1, and the QC tests pass 0.2 instead.
            var item = new SpectrumItem { FirstWavenumber = 400, IntTime = integrationTime, Name = "made" };
            item.Intensities = Enumerable.Range(0, Points).Select(i => (float)intensity(i)).ToList();
            return item;
        }

        [Fact]
        public void SavitzkyGolayKeepsAPolynomialAndDifferentiatesIt()
        {
            // The curve is quadratic, so its slope, 2 + 0.02 i, changes by exactly 0.02 from one
            // point to the next.
            Func<int, double> curve = i => 1000 + 2.0 * i + 0.01 * i * i;
            var data = Enumerable.Range(0, 200).Select(i => curve(i)).ToArray();

            // The two calls differ only in the fourth argument: the first must return the curve
            // itself, and the second its derivative.
            var smoothed = Smoothing.SavitzkyGolay(data, 4, 4, 0, 2, data.Length);
            var derivative = Smoothing.SavitzkyGolay(data, 4, 4, 1, 2, data.Length);

            // Points within ten of either end are left unchecked.
            for (int i = 10; i < 190; i++)
            {
                Assert.Equal(curve(i), smoothed[i], 6);
                Assert.Equal(0.02, derivative[i + 1] - derivative[i], 6);
            }
        }

        [Fact]
        public void BaselineRemovesASlopedBackgroundAndKeepsThePeaks()
        {
            // The background rises from 2000 to 4850 across the spectrum. The peaks at 600.4 and
            // 1200.6 are 5000 and 3000 high, both with sigma 4.
            var spectrum = Spectrum(i => 2000 + 1.5 * i + Peak(i, 600.4, 5000, 4) + Peak(i, 1200.6, 3000, 4));

            var corrected = SpectralMath.Baseline(spectrum.Intensities, spectrum.IntensitiesCount, 115);

            Assert.Equal(Points, corrected.Count);
            // Points 300 and 1700 lie far from both peaks, so after correction they must be near
            // zero.
            Assert.InRange(corrected[300], -60, 60);
            Assert.InRange(corrected[1700], -60, 60);
            // Points 600 and 1201 are each 0.4 from a centre, so Peak there is the height ×
            // exp(-0.16/32) ≈ 0.995 of the height. That gives about 4975 and 2985, inside the
            // ranges.
            Assert.InRange(corrected[600], 4800, 5200);
            Assert.InRange(corrected[1201], 2800, 3200);
            var normalized = SpectralMath.Normalize(corrected);
            // After Normalize, the largest value is 1.
            Assert.Equal(1.0, normalized.Max(), 6);

            // a falling background whose last window marks the second-to-last point
            var falling = Enumerable.Range(0, 1022).Select(i => 3000f - i).ToList();
            Assert.Equal(1022, SpectralMath.Baseline(falling, falling.Count, 115).Count);
        }

        [Fact]
        public void SseSeparatesABroadBackgroundFromNarrowPeaks()
        {
            const int count = 5;
            // Five 400-point spectra share a broad fluorescence curve (sigma 120, 4000 high, on
            // 500). Only the narrow Raman part (sigma 1.5 peaks, 800 and 500 high, on 10) moves
            // between them.
            const int width = 400;
            Func<int, double> fluorescence = i => 500 + Peak(i, 200, 4000, 120);
            Func<int, double> raman = i => 10 + Peak(i, 120, 800, 1.5) + Peak(i, 300, 500, 1.5);
            // The first spectrum has the Raman peaks shifted the most: the algorithm takes them in reverse order.
            var spectra = Enumerable.Range(0, count).Select(u =>
            {
                // shift runs 4, 3, 2, 1, 0, so the last spectrum has its Raman peaks exactly at
                // 120 and 300.
                var shift = count - 1 - u;
                var item = new SpectrumItem();
                item.Intensities = Enumerable.Range(0, width).Select(i => (float)(fluorescence(i) + raman(i - shift))).ToList();
                return item;
            }).ToList();

            var result = new SSE(spectra, 200).SseDrive();

            // Expected Raman values are near 10 + 800 = 810 and 10 + 500 = 510 at the peaks, and
            // between 0 and 30 at 200, where no shifted peak reaches. The fluorescence must come
            // back within 10% of the true curve at both peak positions.
            Assert.InRange(result.RamanSpec[120], 720, 900);
            Assert.InRange(result.RamanSpec[300], 450, 560);
            Assert.InRange(result.RamanSpec[200], 0, 30);
            Assert.InRange(result.FluorescentSpec[120] / fluorescence(120), 0.9, 1.1);
            Assert.InRange(result.FluorescentSpec[300] / fluorescence(300), 0.9, 1.1);
        }

        [Fact]
        public void InstrumentQcTestsMeasureMadePeaks()
        {
            // Three sigma 3 peaks, 10000, 3000 and 3300 high, measured with an integration time of
            // 0.2.
            var acetonitrile = Spectrum(i => 100 + Peak(i, 700.3, 10000, 3) + Peak(i, 557.3, 3000, 3) + Peak(i, 1180.3, 3300, 3), 0.2);
            var balance = SpectralConvert.AcetonitrileBalanceTest(acetonitrile);
            Assert.InRange(balance, 8.0, 10.0);
            // The balance test must give 0 when only the main peak is present, and again for the
            // same intensities at an integration time of 1.0.
            Assert.Equal(0, SpectralConvert.AcetonitrileBalanceTest(Spectrum(i => 100 + Peak(i, 700.3, 10000, 3), 0.2)));
            Assert.Equal(0, SpectralConvert.AcetonitrileBalanceTest(Spectrum(i => acetonitrile.Intensities[i], 1.0)));

            // Two pairs of sigma 1.2 peaks, each 8 points apart: 8000 and 4000 high at 800.3 and
            // 808.3, and both 2000 high at 846.3 and 854.3.
            var toluene = Spectrum(i => 100 + Peak(i, 800.3, 8000, 1.2) + Peak(i, 808.3, 4000, 1.2) + Peak(i, 846.3, 2000, 1.2) + Peak(i, 854.3, 2000, 1.2), 0.2);
            var resolution = SpectralConvert.TolueneResolutionTest(toluene);
            Assert.InRange(resolution[0], 1.8, 2.2);
            Assert.InRange(resolution[1], 1800, 2100);

            var fwhm = SpectralConvert.FwHmSpline(Spectrum(i => Peak(i, 900.2, 3000, 3)));
            // For a Gaussian, the full width at half maximum is 2√(2 ln 2) σ ≈ 2.355 σ, so sigma 3
            // gives about 7.07, checked to within 0.3.
            Assert.InRange(fwhm, 2.355 * 3 - 0.3, 2.355 * 3 + 0.3);
        }

        [Fact]
        public void CarronKeepsWhatIsStableAcrossSpectra()
        {
            var group = new SpectrumGroup(-1, "group", "N/A", true, true);
            for (int k = 0; k < 6; k++)
            {
                // scale runs 1.0, 1.3 and so on up to 2.5, so the peak at 1300 varies between
                // spectra while the one at 500 stays the same.
                var scale = 1 + 0.3 * k;
                group.AddChild(Spectrum(i => 1000 + Peak(i, 500, 4000, 3) + scale * Peak(i, 1300, 4000, 3)));
            }

            var carron = ProfilerAlgorithms.CarronAlgorithm(group);

            Assert.Equal(Points, carron.Intensities.Count);
            // The stable peak must come out more than twice as high as the varying one.
            Assert.True(carron.Intensities[500] > 2 * carron.Intensities[1300]);
        }

        [Fact]
        public void SpectraAreAddedSubtractedScaledAndCorrelated()
        {
            var first = Spectrum(i => 100 + Peak(i, 500, 1000, 5));
            var second = Spectrum(i => 50 + Peak(i, 900, 500, 5));

            // At 500, the sum is both offsets, 100 + 50, plus first's 1000-high peak. Second's
            // peak is 400 points away and adds nothing at one decimal.
            Assert.Equal(150 + 1000, ProfilerAlgorithms.AddSpectra(first, second).Intensities[500], 1);
            // At 900, the result is 100 - 50 - 500 = -450, since first's peak is 400 points away.
            Assert.Equal(100 - 50 - 500, ProfilerAlgorithms.SubractSpectra(first, second).Intensities[900], 1);

            var scaled = Spectrum(i => 3 * first.Intensities[i]);
            var mixture = Spectrum(i => 2 * first.Intensities[i] + Peak(i, 900, 600, 5));
            // mixture is twice first plus a 600-high peak at 900. The residual must be about 0 at
            // first's peak at 500 and read 1.0 at 900.
            var residual = ProfilerAlgorithms.SubtractionAtAboveMax(first, mixture);
            Assert.Equal(1.0, residual.Intensities[900], 3);
            Assert.InRange(residual.Intensities[500], -1e-3, 1e-3);

            // The correlation ignores scale, so first and its threefold copy give 1, while spectra
            // with peaks at 500 and 900 give under 0.1.
            SpectralConvert.PearsonCorrelation(first, scaled, out var same);
            SpectralConvert.PearsonCorrelation(first, second, out var different);
            Assert.Equal(1.0, same, 6);
            Assert.True(different < 0.1);
            // ProfilerAlgorithms' version must agree with SpectralConvert's on the scaled copy.
            Assert.Equal(1.0, ProfilerAlgorithms.PearsonCorrelation(first, scaled), 6);
        }
    }
}
