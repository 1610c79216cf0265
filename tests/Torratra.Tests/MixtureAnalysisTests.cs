/*
 * Checks mixture deconvolution on made Raman spectra that share one axis and one sloped
 * background, so a mixture is that background plus each compound's bands scaled by its share.
 * Library supplies three pure compounds, Item attaches the shared first wavenumber, and Spectrum
 * builds every intensity list. Each test builds a mixture, runs RamanDeconvolution with the
 * parameters the view model uses, and checks the compounds it names, their concentrations and any
 * residual.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.DataTypes;
using Torratra.Processing;
using Xunit;

namespace Torratra.Tests
{
    public class MixtureAnalysisTests
    {
        /// <summary>
        /// At one point per cm-1, 1901 points from 400 reach 2300, so a band centre c sits at index
        /// c - 400; for example, 1000 sits at 600.
        /// </summary>
        private const int Points = 1901;
        private const int FirstWavenumber = 400;

        private static readonly double[] BandsA = { 600, 1000, 1400 };
        private static readonly double[] BandsB = { 800, 1200, 1600 };
        private static readonly double[] BandsC = { 700, 1100, 1900 };
        /// <summary>
        /// Each of these centres lies at least 50 cm-1, more than eight sigmas, from every library
        /// band, so no library compound can account for them.
        /// </summary>
        private static readonly double[] BandsUnknown = { 950, 1500, 1750 };

        [Fact]
        public void DeconvolutionFindsTheTwoCompoundsOfAMixtureInTheirProportions()
        {
            var mixture = Item("Mixture", Spectrum((BandsA, 0.7), (BandsB, 0.3)));

            // as SpectralProcessingViewModel.RunMixtureAnalysis calls it, with its default parameters
            var result = new MixtureAnalysis(mixture, Library(), 0.95f, 0.95f, -1).RamanDeconvolution();

            // With the mixture fully explained, the residual index is 0 and only A and B are
            // reported. Their concentrations fall within 0.02 of the 0.7 and 0.3 shares.
            Assert.Equal(0, result.ResidualIndex);
            Assert.Equal(new[] { "Compound A", "Compound B" }, result.CompoundNames);
            Assert.Equal(2, result.Concentrations.Count);
            Assert.InRange(result.Concentrations[0], 0.68f, 0.72f);
            Assert.InRange(result.Concentrations[1], 0.28f, 0.32f);
            Assert.Equal(3, result.ReducedLibrarySize);
        }

        [Fact]
        public void DeconvolutionLeavesWhatTheLibraryCannotExplainAsAResidual()
        {
            var mixture = Item("Mixture", Spectrum((BandsA, 0.5), (BandsB, 0.3), (BandsUnknown, 0.2)));

            var result = new MixtureAnalysis(mixture, Library(), 0.95f, 0.95f, -1).RamanDeconvolution();

            // Here ResidualIndex is 1, and a third concentration, near the unknown share of 0.2,
            // follows those of the two compounds.
            Assert.Equal(1, result.ResidualIndex);
            Assert.Equal(new[] { "Compound A", "Compound B" }, result.CompoundNames);
            Assert.Equal(3, result.Concentrations.Count); // the last one is the residual's
            Assert.InRange(result.Concentrations[0], 0.48f, 0.52f);
            Assert.InRange(result.Concentrations[1], 0.28f, 0.32f);
            Assert.InRange(result.Concentrations[2], 0.18f, 0.22f);
            var residual = result.Residual;
            // Residual is indexed by wavenumber minus 400, so 950 reads index 550. The weakest
            // unknown band must stand more than 10 times plus 100 above the tallest residual left
            // at any library band.
            var weakestUnknownBand = BandsUnknown.Min(c => residual[(int)c - FirstWavenumber]);
            var strongestLibraryBand = BandsA.Concat(BandsB).Concat(BandsC).Max(c => residual[(int)c - FirstWavenumber]);
            Assert.True(weakestUnknownBand > 10 * strongestLibraryBand + 100);
        }

        /// <summary>
        /// Each compound appears alone at share 1, so library spectra carry the same background as
        /// the mixtures.
        /// </summary>
        private static List<SpectrumItem> Library()
        {
            return new List<SpectrumItem>
            {
                Item("Compound A", Spectrum((BandsA, 1))),
                Item("Compound B", Spectrum((BandsB, 1))),
                Item("Compound C", Spectrum((BandsC, 1))),
            };
        }

        private static SpectrumItem Item(string name, List<float> intensities)
        {
            return new SpectrumItem { Name = name, Intensities = intensities, FirstWavenumber = FirstWavenumber };
        }

        // Gaussian bands (6000 counts high, sigma 6 cm-1) in the given shares over a sloped background, in whole counts.
        private static List<float> Spectrum(params (double[] Centres, double Share)[] components)
        {
            var intensities = new List<float>();
            for (var i = 0; i < Points; i++)
            {
                // The background rises from 800 at i = 0 to 1370 at i = 1900. For example, with A
                // at share 0.7 and x = 600 (i = 200), y is 860 + 0.7 × 6000 = 5060, since the next
                // band is 400 cm-1 away and adds nothing measurable.
                double x = FirstWavenumber + i, y = 800 + 0.3 * i;
                foreach (var (centres, share) in components)
                {
                    y += share * centres.Sum(c => 6000 * Math.Exp(-(x - c) * (x - c) / (2 * 6.0 * 6.0)));
                }
                intensities.Add((float)Math.Round(y));
            }
            return intensities;
        }
    }
}
