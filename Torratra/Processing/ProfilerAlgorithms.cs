/*
 * Combines, subtracts and compares spectra that are held as SpectrumItem intensity lists, for
 * example by reducing a group of spectra to one spectrum or by scoring a sample against a library
 * entry. The subtraction and addition methods cast each SpectrumItem to List<double> so that the
 * SpectralConvert routines can do the arithmetic, then cast the output back to a SpectrumItem for
 * its intensities. Most results take FirstWavenumber from the first operand. The pairwise methods
 * do work only when both spectra have the same intensity count; otherwise the result's intensities
 * stay unset or empty. The work in each method runs inside a try block that logs any exception
 * through SystemLogger under _logger and then returns whatever result had been built so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torratra.Common;
using Torratra.DataTypes;

// ReSharper disable InconsistentNaming
// ReSharper disable CompareOfFloatsByEqualityOperator
// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable UseStringInterpolation
// ReSharper disable UnusedMethodReturnValue.Local
// ReSharper disable UnusedParameter.Local

namespace Torratra.Processing
{
    public static class ProfilerAlgorithms
    {
        /// <summary>
        /// Source tag passed to every SystemLogger.Exception call in this class, so that logged
        /// failures can be traced to this class and, through the second argument, to the method.
        /// </summary>
        private const string _logger = "Torratra.Processing.ProfilerAlgorithms";

        /// <summary>
        /// Copies the group's spectra into a new list and hands it to the list overload. A null
        /// group, or any exception, yields a new empty SpectrumItem.
        /// </summary>
        public static SpectrumItem CarronAlgorithm( SpectrumGroup spectrumGroup, bool smooth = false )
        {
            SpectrumItem result = new SpectrumItem();

            try
            {
                if ( spectrumGroup != null )
                {
                    // The list is sized to the spectrum count so that AddRange does not have to
                    // grow it.
                    List<SpectrumItem> newSpectraGroup = new List<SpectrumItem>( spectrumGroup.Spectra.Count );
                    newSpectraGroup.AddRange( spectrumGroup.Spectra );
                    result = CarronAlgorithm( newSpectraGroup, smooth );
                }
            }
            catch ( Exception e )
            {
                SystemLogger.Exception( _logger, "CarronAlgorithm[SpectrumGroup]", e );
            }

            return ( result );
        }

        /// <summary>
        /// Computes Carron's Algorithm using the spectra in the spectrumGroup.
        /// </summary>
        /// <param name="spectrumItems">List of SpectrumItem to be used in the algorithm.</param>
        /// <param name="smooth">Smooth on completion of algorithm?</param>
        /// <returns>A SpectrumItem, which is the modified sum of the spectra</returns>
        public static SpectrumItem CarronAlgorithm( List<SpectrumItem> spectrumItems, bool smooth = false )
        {
            SpectrumItem result = new SpectrumItem();

            try
            {
                // Every spectrum is assumed to have at least as many intensities as the first one.
                // An empty list throws here, and the catch returns an empty SpectrumItem.
                int numWavenumbers = spectrumItems[ 0 ].IntensitiesCount;
                int numSpectra = spectrumItems.Count;
                List<double> averageIntensities = new List<double>( numWavenumbers );
                List<double> sigmas = new List<double>( numWavenumbers );
                // Compute the average intensities
                for (int wavenumberIndex = 0; wavenumberIndex < numWavenumbers; wavenumberIndex++ )
                {
                    double average = 0;
                    for ( int spectraIndex = 0; spectraIndex < numSpectra; spectraIndex++ )
                    {
                        average += spectrumItems[ spectraIndex ].Intensities[ wavenumberIndex ];
                    }
                    average /= numSpectra;
                    averageIntensities.Add( average );

                    double sumDeviations = 0;
                    for ( int spectraIndex = 0; spectraIndex < numSpectra; spectraIndex++ )
                    {
                        sumDeviations += ( ( spectrumItems[ spectraIndex ].Intensities[ wavenumberIndex ] - average ) *
                                         ( spectrumItems[ spectraIndex ].Intensities[ wavenumberIndex ] - average ) ); 
                    }

                    // Sigma is the square root of the summed squared deviations, and it is not
                    // divided by the spectrum count.
                    double sigma = Math.Sqrt( sumDeviations );
                    sigmas.Add( sigma );
                }

                // Subtract the sigmas from the averages, modified by the ratio of Max(average) / Max(sigma)
                result.Intensities = new List<float>( numWavenumbers );
                // Each point becomes average − sigma × (max average / max sigma). For example, if
                // the largest average is 10 and the largest sigma is 2, the ratio is 5, so a point
                // with average 6 and sigma 1 gives 6 − 5 = 1. Points that vary a lot across the
                // spectra are pushed down hardest.
                List<double> tempIntensities = new List<double>( numWavenumbers );
                for ( int wavenumberIndex = 0; wavenumberIndex < numWavenumbers; wavenumberIndex++ )
                {
                    tempIntensities.Add( averageIntensities[ wavenumberIndex ] -
                                         sigmas[ wavenumberIndex ] *
                                         ( averageIntensities.Max() / sigmas.Max() ) );
                }

                if (smooth)
                {
                    // Smoothing runs on the double values before they are narrowed to float.
                    tempIntensities = SpectralConvert.BoxcarDecaySmooth(tempIntensities, 5, 1.0);
                }

                foreach (double intensity in tempIntensities)
                {
                    result.Intensities.Add( ( float ) intensity );
                }

                // Display intensities are given the same list as Intensities rather than a
                // separately built one.
                result.DisplayIntensities = result.Intensities;
                // Unlike the pairwise methods, this method does not take the first wavenumber from
                // the input spectra. It is fixed at 400.
                result.FirstWavenumber = 400;
                result.Name = "CarronSum";
            }
            catch ( Exception e )
            {
                SystemLogger.Exception( _logger, "CarronAlgorithm[List<SpectrumItem>]", e );
            }

            return ( result );
        }

        /// <summary>
        /// Scales both spectra against one shared reference, the larger of their two peaks, and
        /// then subtracts below from above, optionally smoothing the difference.
        /// </summary>
        public static SpectrumItem NormalizeAndSubtract( SpectrumItem above, SpectrumItem below, bool smooth = false )
        {
            SpectrumItem result = new SpectrumItem();

            try
            {
                // FirstWavenumber is read before 'above' is reassigned to the normalized
                // conversion result at 125.
                int firstWavenumber = above.FirstWavenumber;
                if ( above.IntensitiesCount == below.IntensitiesCount )
                {
                    double maxIntensity = above.Intensities.Max() > below.Intensities.Max()
                        ? above.Intensities.Max()
                        : below.Intensities.Max();
                    above = ( SpectrumItem ) SpectralConvert.Normalize( ( List<double> ) above, maxIntensity );
                    below = ( SpectrumItem ) SpectralConvert.Normalize( ( List<double> ) below, maxIntensity );

                    result.Intensities =
                        ( SpectrumItem ) SpectralConvert.Subtract( ( List<double> ) above, ( List<double> ) below );
                    if ( smooth )
                    {
                        // The smoothing input is converted from 'result', so the subtraction must
                        // be assigned to result.Intensities first.
                        result.Intensities =
                            ( SpectrumItem ) SpectralConvert.BoxcarDecaySmooth((List<double>) result, 5, 1);
                    }
                    result.AcquireDateTime = DateTime.Now;
                    result.FirstWavenumber = firstWavenumber;
                }
            }
            catch ( Exception e )
            {
                SystemLogger.Exception( _logger, "NormalizeAndSubtract", e );
            }

            return ( result );
        }

        /// <summary>
        /// Searches for the scale of 'below' that leaves the smallest total absolute residual after
        /// subtraction. The chosen scale ratio is stored as invariant-culture text in
        /// result.Comment.
        /// </summary>
        public static SpectrumItem ResidualSubtraction( SpectrumItem above, SpectrumItem below, double resolution = 0.05 )
        {
            SpectrumItem result = new SpectrumItem();

            try
            {
                // Resolution is both the step size and the lower bound of the scale ratio. Values
                // outside 0.01 to 1.0 fall back to 0.05.
                if ( resolution < 0.01 || resolution > 1.0 )
                {
                    resolution = 0.05;
                }
                int firstWavenumber = above.FirstWavenumber;
                if ( above.IntensitiesCount == below.IntensitiesCount )
                {
                    // Starting at Double.MaxValue means the first pass is kept whenever its
                    // residual sum is finite.
                    double minIntensity = Double.MaxValue;
                    double maxIntensity = above.Intensities.Max() > below.Intensities.Max()
                        ? above.Intensities.Max()
                        : below.Intensities.Max();
                    double scaleRatio = 1.0;

                    // The ratio steps down from 1.0 by the resolution, for example 1.0, 0.95, 0.90
                    // and so on at 0.05. That gives roughly 1/resolution passes at most. The loop
                    // stops earlier at the first pass that fails to lower the residual sum.
                    while ( scaleRatio > resolution )
                    {
                        // 'above' and 'below' are replaced on each pass, so each normalization
                        // works on the previous pass's output rather than on the caller's spectra.
                        above = ( SpectrumItem ) SpectralConvert.Normalize( ( List<double> ) above, maxIntensity );
                        below = ( SpectrumItem ) SpectralConvert.Normalize( ( List<double> ) below, maxIntensity * scaleRatio );
                        List<float> newIntensities =
                            ( SpectrumItem ) SpectralConvert.Subtract( ( List<double> ) above,
                                                                       ( List<double> ) below );
                        // The sum of absolute values is used so that positive and negative
                        // residuals do not cancel each other out.
                        double newSum = newIntensities.Aggregate( 0.0, ( current, intensity ) => current + Math.Abs( intensity ) );
                        // Smaller is better, so continue until we don't improve.
                        if ( newSum < minIntensity )
                        {
                            minIntensity = newSum;
                            result.Intensities = newIntensities;
                            result.Comment = scaleRatio.ToString( CultureInfo.InvariantCulture );
                            // Set up for next loop
                            scaleRatio -= resolution;
                        }
                        else
                            // No improvement
                        {
                            break;
                        }
                    }
                    result.AcquireDateTime = DateTime.Now;
                    result.FirstWavenumber = firstWavenumber;
                }
            }
            catch ( Exception e )
            {
                SystemLogger.Exception( _logger, "ResidualSubtraction", e );
            }

            return ( result );
        }

        /// <summary>
        /// Plain point-by-point subtraction of below from above, without scaling. The result keeps
        /// the wavenumber start of 'above'.
        /// </summary>
        public static SpectrumItem SubractSpectra( SpectrumItem above, SpectrumItem below )
        {
            SpectrumItem result = new SpectrumItem();

            try
            {
                result.Intensities =
                    ( SpectrumItem ) SpectralConvert.Subtract( ( List<double> ) above, ( List<double> ) below );
                result.FirstWavenumber = above.FirstWavenumber;
            }
            catch ( Exception e )
            {
                SystemLogger.Exception( _logger, "SubtractSpectra", e );
            }

            return ( result );
        }

        /// <summary>
        /// Scales 'below' so that it equals 'above' at the position of above's peak. It then takes
        /// below − above, optionally smooths it, and normalizes it with a reference of 1. Note that
        /// the order is below minus above, the reverse of the other subtraction methods.
        /// </summary>
        public static SpectrumItem SubtractionAtAboveMax( SpectrumItem above, SpectrumItem belowIn, bool smooth = false )
        {
            // The intensities are copied into a new list so that the in-place scaling at 244 does
            // not alter the caller's belowIn spectrum.
            SpectrumItem below = new SpectrumItem { Intensities = new List<float>(belowIn.Intensities) };
            SpectrumItem result = new SpectrumItem { Intensities = new List<float>( above.IntensitiesCount ) };

            try
            {
                int firstWavenumber = above.FirstWavenumber;
                if ( above.IntensitiesCount == below.IntensitiesCount )
                {
                    // Find max wavenumber in above
                    float maxFloat = float.MinValue;
                    int myIndex = 0;
                    for ( int index = 0; index < above.Intensities.Count; index++ )
                    {
                        // A strict greater-than test keeps the first index when the peak value
                        // occurs more than once.
                        if (above.Intensities[index] > maxFloat)
                        {
                            maxFloat = above.Intensities[index];
                            myIndex = index;
                        }
                    }

                    // For example, if above peaks at 8 at index 3 and below[3] is 2, the ratio is
                    // 4. A below of [1, 2] then becomes [4, 8].
                    float ratio = maxFloat / below.Intensities[myIndex];
                    for (int index = 0; index < below.Intensities.Count; index++)
                    {
                        below.Intensities[index] = below.Intensities[index] * ratio;
                    }

                    for ( int i = 0; i < below.Intensities.Count; i++ )
                    {
                        result.Intensities.Add( below.Intensities[ i ] - above.Intensities[ i ] );
                    }
                    if ( smooth )
                    {
                        // The smoothing input is converted from 'result', whose Intensities
                        // already hold the difference.
                        result.Intensities =
                            ( SpectrumItem )SpectralConvert.BoxcarDecaySmooth( ( List<double> )result, 5, 1);
                    }
                    result.Intensities = SpectralConvert.Normalize(result.Intensities, 1);
                    result.AcquireDateTime = DateTime.Now;
                    result.FirstWavenumber = firstWavenumber;
                }
            }
            catch ( Exception e )
            {
                SystemLogger.Exception( _logger, "SubtractionAtAboveMax", e );
            }

            return ( result );
        }

        /// <summary>
        /// Point-by-point sum through SpectralConvert.Addition. The result keeps the first
        /// spectrum's wavenumber start.
        /// </summary>
        public static SpectrumItem AddSpectra( SpectrumItem first, SpectrumItem second )
        {
            SpectrumItem result = new SpectrumItem();

            try
            {
                result.Intensities =
                    ( SpectrumItem ) SpectralConvert.Addition( ( List<double> ) first, ( List<double> ) second );
                result.FirstWavenumber = first.FirstWavenumber;
            }
            catch ( Exception e )
            {
                SystemLogger.Exception( _logger, "AddSpectra", e );
            }

            return result;
        }

        /// <summary>
        /// Returns the square of the Pearson correlation coefficient between the sample and library
        /// intensities, limited to the range 0 to 1.
        /// </summary>
        public static double PearsonCorrelation( SpectrumItem sampleItem, SpectrumItem libraryItem )
        {
            double result = 0.0;

            try
            {
                List<float> row = libraryItem.Intensities;
                List<float> col = sampleItem.Intensities;
                // The number of points comes from the sample, so the library spectrum must have at
                // least that many intensities. If it has fewer, indexing throws, and the catch
                // returns 0.0.
                int numValues = sampleItem.IntensitiesCount;
                double meanColumn = 0.0, meanRow = 0.0;
                double varianceColumn, varianceRow;
                double covariance;
                double varianceProduct;
                for ( int i = 0; i < numValues; i++ )
                {
                    meanRow += row[ i ];
                    meanColumn += col[ i ];
                }

                meanColumn /= numValues;
                meanRow /= numValues;
                varianceColumn = 0.0;
                varianceRow = 0.0;
                covariance = 0.0;
                for ( int i = 0; i < numValues; i++ )
                {
                    double difRow = ( row[ i ] - meanRow );
                    double difCol = ( col[ i ] - meanColumn );
                    varianceRow += difRow * difRow;
                    varianceColumn += difCol * difCol;
                    covariance += difRow * difCol;
                }

                // The denominator is the square root of the product of the two summed squared
                // deviations. The 1/n factors cancel, so no division by the count is needed.
                varianceProduct = Math.Sqrt( varianceRow * varianceColumn );
                result = covariance / varianceProduct;
                // Squaring discards the sign. For example, r = −0.9 gives 0.81, so anti-correlated
                // spectra score as high as correlated ones.
                result *= result;
                // This guards against rounding that pushes the squared value slightly past 1.
                if ( result > 1.0 )
                {
                    result = 1.0;
                }
                else if ( result < 0.0 )
                {
                    result = 0.0;
                }
            }
            catch ( Exception e )
            {
                SystemLogger.Exception( _logger, "PearsonCorrelation", e );
            }

            return ( result );
        }

    }
}
