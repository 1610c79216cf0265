#region LabSharedCode

using System;
using System.Collections.Generic;
using System.Linq;

namespace Torratra.Processing
{
    /// <summary>
    /// The Smoothing Class.
    /// </summary>
    public static class Smoothing
    {
        #region Public Methods

        /// <summary>
        /// Perform Savitzky-Golay smoothing of the y dimension of a data set.
        /// </summary>
        /// <param name="data">The data to smooth. (From 0 to numDataPoints-1)</param>
        /// <param name="leftSidePoints">The number of points to use on the left side.</param>
        /// <param name="rightSidePoints">The number of points to use on the right side.</param>
        /// <param name="derivativeOrder">The order of the derivative to optimize.</param>
        /// <param name="polynomialOrder">The degree of the smoothing polynomial.</param>
        /// <param name="numDataPoints">The number of data points</param>
        /// <param name="padEnds">Should pad end-spectra</param>
        /// <returns>The smoothed data.</returns>
        public static double[] SavitzkyGolay( double[] data, int leftSidePoints, int rightSidePoints,
                                              int derivativeOrder, int polynomialOrder, int numDataPoints,
                                              bool padEnds = false )
        {
            int             padSize  = 0;
            if (padEnds)
            {
                // Each end gets padSize copies of its first or last value, padSize being the
                // larger side, so the window has data to cover at the edges. numDataPoints grows
                // by 2 * padSize and must not exceed data's length, since the copy below reads
                // that many values.
                padSize = leftSidePoints > rightSidePoints ? leftSidePoints : rightSidePoints;
                numDataPoints += padSize * 2;
                double firstValue = data[0];
                List<double> leftPad = new List<double>();
                double lastValue = data[data.Count() - 1];
                List<double> rightPad = new List<double>();
                for (int j = 0; j < padSize; j++)
                {
                    leftPad.Add(firstValue);
                    rightPad.Add(lastValue);
                }
                var paddedData = data.ToList();
                paddedData.InsertRange(0, leftPad);
                paddedData.AddRange(rightPad);
                data = paddedData.ToArray();
            }
            int             sizeWin  = leftSidePoints + rightSidePoints + 1;
            double[]        sgCoeffs = GetSavitzkyGolayCoefficients( leftSidePoints, rightSidePoints, derivativeOrder, polynomialOrder, sizeWin );
            // The FFT length is the smallest power of two from 2^11 (2048) that fits data plus
            // window plus 2 * padSize, capped at 2^30. With padding, data already includes the
            // pads, so padSize is counted twice here.
            int             twoPow   = 11;
            int             fftdim   = (int)Math.Pow(2, twoPow);
            while (data.Count() + sizeWin + padSize * 2 > fftdim)
            {
                ++twoPow;
                fftdim = (int) Math.Pow(2, twoPow);
                if (twoPow >= 30)
                {
                    break;
                }
            }
            double[]        swData   = new double[fftdim];
            // Values beyond numDataPoints stay zero.
            for ( int j = 0; j < numDataPoints; j++ )
            {
                swData[ j ] = data[ j ];
            }

            swData = Fourier.Convlv( swData, sgCoeffs, 1 );

            double[]        filterData   = new double[numDataPoints];
            for ( int j = 0; j < numDataPoints; j++ )
            {
                filterData[ j ] = swData[ j ];
            }
            // Move onto spectrum
            double min = Math.Abs(Math.Min(filterData.Min(), 0));
            for ( int j = 0; j < filterData.Count(); j++ )
            {
                filterData[ j ]   += min;
            }

            if (padEnds)
            {
                var newData = filterData.ToList();
                // Removing the pads gives back the original length.
                newData.RemoveRange(0,padSize);
                newData.RemoveRange(newData.Count-padSize, padSize);
                filterData   = newData.ToArray();
            }

            return (filterData);
        }

        /// <summary>
        /// Gets the Savitzky-Golay convoulution coefficients.
        /// </summary>
        /// <param name="leftSidePoints">The number of points to use on the left side.</param>
        /// <param name="rightSidePoints">The number of points to use on the right side.</param>
        /// <param name="derivativeOrder">The order of the derivative to optimize.</param>
        /// <param name="polynomialOrder">The degree of the smoothing polynomial.</param>
        /// <param name="numDataPoints">The number of data points.</param>
        /// <returns>If successful returns the coefficients, otherwise returns an array of zeros.</returns>
        public static double[] GetSavitzkyGolayCoefficients( int leftSidePoints, int rightSidePoints,
                                                             int derivativeOrder, int polynomialOrder,
                                                             int numDataPoints )
        {
            // Initialize returned values.
            double[] savitzkyGolayCoefficients = new double[numDataPoints];

            // Index valiables
            int indexRow;
            // Setup function variables.
            // Cache inputs.	
            int numWeights     = numDataPoints;
            int numLeftPoints  = leftSidePoints;
            int numRightPoints = rightSidePoints;
            int derivOrder     = derivativeOrder;
            int polyOrder      = polynomialOrder;

            // Here numDataPoints is the window length. left + right + 1 must not exceed it, or
            // positions collide in the modulo below.
            double[,] am = new double[polyOrder + 1, polyOrder + 1];
            double[] b   = new double[polyOrder + 1];
            double[] sg  = new double[numWeights];
            double s;

            for ( indexRow = 0; indexRow <= polyOrder * 2; indexRow++ )
            {
                // These are the power sums of the offsets for k from 0 to 2 * polyOrder. The
                // center offset 0 is left out of the loops and only adds to k = 0, hence the start
                // at 1.
                s = indexRow == 0 ? 1 : 0;

                // Initialize 'sum' for matrix
                for ( int j = 1; j <= numRightPoints; j++ )
                {
                    s += Math.Pow( j, indexRow );
                }

                for ( int j = 1; j <= numLeftPoints; j++ )
                {
                    s += Math.Pow( -j, indexRow );
                }

                int min = SpectralMath.GetMinimum( indexRow, 2 * polyOrder - indexRow );
                // Fill in Matrix 'A'
                for ( int indexColumn = -min; indexColumn <= min; indexColumn += 2 )
                {
                    // Each entry whose row + column equals indexRow gets the same sum. For
                    // polyOrder 2 and indexRow 2 these are am[0,2], am[1,1] and am[2,0].
                    am[ ( indexRow + indexColumn ) / 2, ( indexRow - indexColumn ) / 2 ] = s;
                }
            }

            int[] index = LinearAlgebra.LuDecomposition( am );

            for ( indexRow = 0; indexRow < polyOrder + 1; indexRow++ )
            {
                b[ indexRow ] = 0;
            }

            // derivOrder must not exceed polyOrder, or this index is out of range.
            b[ derivOrder ] = 1.0;

            // Right side of Equasion.
            b = LinearAlgebra.SolveVector( b, b, index, am );
            // Solve for 'b'

            if ( b != null )
            {
                /* Normal Processing */
                for ( int j = 0; j < numWeights; j++ )
                {
                    sg[ j ] = 0;

                    // Fill in Zero's
                }

                for ( int j = -numLeftPoints; j <= numRightPoints; j++ )
                {
                    // Fill in designated Points with Power Series.		
                    s = b[ 0 ];
                    // First is 1.
                    double z = 1.0;
                    for ( indexRow = 1; indexRow <= polyOrder; indexRow++ )
                    {
                        // Evaluates the fitted polynomial at offset j.
                        s += b[ indexRow ] * ( z *= j );
                    }

                    // Wrap-around order puts offset 0 at index 0, offset -1 at index 1 and offset
                    // +1 at the last index.
                    indexRow = ( numWeights - j ) % numWeights;
                    sg[ indexRow ] = s;
                }

                savitzkyGolayCoefficients = sg;
            }

            // Assign Return Value.
            return savitzkyGolayCoefficients;
        }

        #endregion
    }
}
#endregion
