using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.DataTypes;
using Torratra.Processing;

namespace Torratra.Processing
{
    /// <summary>
    /// Singular Spectrum Enhancement Class
    /// </summary>
    public class SSE
    {
        /// <summary>
        /// Row-major spectrum matrix: spectrum j fills indices j*nPos to j*nPos+nPos-1. With 5
        /// positions, spectrum 2 at position 4 is index 14.
        /// </summary>
        private float[] _spectra;
        private int _numberOfSpectra;
        private int _nSpectralPositions;
        private float[] _fluorescentSpec;
        private float[] _ramanSpec;
        private int _nIterations;

        /// <summary>
        /// Default constructor, normalizes and smoothens data
        /// </summary>
        /// <param name="spectra">spectral matrix to be input as vector</param>
        /// <param name="nIterations">number of iterations for 'enhancement'</param>
        /// <param name="normalize">whether to normalize the data</param>
        /// <param name="smoothing">whether to apply smoothing filter on the data</param>
        public SSE(List<SpectrumItem> spectra, int nIterations, bool normalize=false, bool smoothing=false)
        {
            //Reverse spectra order
            //User creates spectrocopic sequence from 0-1, where 0=FLU, 1=RAMAN,  
            //but the SSE algorithm is written for 1-0. To avoid changing SSE algorithm, 
            //I reverse the user input order in the constructor
            spectra.Reverse();

            //reset the _spectra to be a vector (concatenated matrix data, does not take into account the spectra number). 
            // starting from 0 to {number of spectral positions}, then {number of spectral positions + 1} to {2 * number of spectral positions}, etc
            var nSpectra = spectra.Count;
            // The caller's list was just reversed in place. An empty list throws here, and every
            // spectrum is assumed to be as long as the first.
            var nSpectralPositions = spectra[0].Intensities.Count;
            // The floor keeps every stored value positive, so the first fluorescent estimate (a
            // column minimum) is never zero.
            float min = 1e-8f;

            if (smoothing)
            {
                foreach (var spec in spectra)
                {
                    double[] smoothed = Smoothing.SavitzkyGolay((double[])spec, 4, 4, 0, 3, spec.Intensities.Count, false);
                    // Smoothing writes back into the caller's items.
                    spec.CopyDoubles(smoothed);
                }
            }



            //Normalize, scale based on the matrix maximum value
            if (normalize)
            {
                // Each spectrum is scaled so its peak equals the largest peak. Peaks 2 and 8 give
                // multipliers 4 and 1. A peak of 0 makes the multiplier infinite. Scaling changes
                // the caller's intensities.
                List<float> maxes = spectra.Select((x) => x.Intensities.Max()).ToList();

                float M = maxes.Max();
                List<float> multipliers = maxes.Select((f) => M / f).ToList();

                for (int i = 0; i < spectra.Count; i++)
                {
                    for (int j = 0; j < spectra[i].IntensitiesCount; j++)
                    {
                        spectra[i].Intensities[j] *= multipliers[i];
                    }
                }
            }

            _spectra = new float[nSpectra * nSpectralPositions];
            for (int j = 0; j < spectra.Count; j++)
            {
                for (int i = 0; i < nSpectralPositions; i++)
                {
                    //If original value is 0, set to a minimum instead
                    if (spectra[j].Intensities[i] > min)
                    {
                        _spectra[j * nSpectralPositions + i] = spectra[j].Intensities[i];
                    }

                    // Negative values are clamped to the floor too, not only zeros.
                    if (spectra[j].Intensities[i] <= min)
                    {
                        _spectra[j * nSpectralPositions + i] = min;
                    }
                }
            }

            _numberOfSpectra = spectra.Count;
            _nSpectralPositions = spectra[0].Intensities.Count;

            _fluorescentSpec = new float[_nSpectralPositions];
            _ramanSpec = new float[_nSpectralPositions];

            _nIterations = nIterations;
        }

        /// <summary>
        /// The main module that drives the global algorithm.
        /// </summary>
        /// <returns></returns>
        public SseResults SseDrive()
        {

            SseResults sResults = new SseResults();
            int j = 0;
            // First estimates per position: fluorescent is the column minimum across spectra,
            // Raman is the column sample standard deviation.
            for (int i = 0; i < _nSpectralPositions; i++)
            {
                float[] vectorFlu = new float[_numberOfSpectra];
                int Lin = 0;
                // Collects column i. With 5 positions and 3 spectra, i=1 reads indices 1, 6 and
                // 11.
                for (int jj = i; jj < ((_numberOfSpectra - 1) * _nSpectralPositions + (i) + 1); jj += _nSpectralPositions)
                {
                    vectorFlu[Lin] = _spectra[jj];
                    Lin++;
                }

                float firstEstomateFluorescent = MinOfVectorElts(vectorFlu, _numberOfSpectra);
                _fluorescentSpec[j] = firstEstomateFluorescent;

                // With a single spectrum this divides by zero (n-1 = 0) and yields NaN.
                float firstEstomateRaman = StandardDeviation(vectorFlu, _numberOfSpectra);
                _ramanSpec[j] = firstEstomateRaman;

                j++;
            }

            float[] coefficientFluorescentVecs = new float[_nSpectralPositions];
            float[] coefficientRamanVecs = new float[_nSpectralPositions];

            for (int iterate = 0; iterate < _nIterations; iterate++)
            {

                ///Estimate the coefiicient of the fluorescent spectra
                for (int numberOfFluorescentSpecPositions = 0; numberOfFluorescentSpecPositions < _nSpectralPositions; numberOfFluorescentSpecPositions++)
                {
                    float sumOfInfluence = 0;
                    int nForRaman = 0;
                    for (int nStartIndex = numberOfFluorescentSpecPositions; nStartIndex < ((_numberOfSpectra - 1) * _nSpectralPositions + (numberOfFluorescentSpecPositions) + 1); nStartIndex += _nSpectralPositions)
                    {
                        //Here are all the fluorescent spectra where the Raman interference is also accounted for
                        if (numberOfFluorescentSpecPositions > (_numberOfSpectra - 2))
                        {
                            // nForRaman goes up to n-1 and this branch needs position >= n-1, so
                            // the shifted Raman index never drops below 0.
                            sumOfInfluence += (_spectra[nStartIndex] / (_fluorescentSpec[numberOfFluorescentSpecPositions] + _ramanSpec[numberOfFluorescentSpecPositions - nForRaman]));
                        }

                        //Here are all the Raman contribution to the fluorescent spectra
                        if (numberOfFluorescentSpecPositions <= (_numberOfSpectra - 2))
                        {
                            if (numberOfFluorescentSpecPositions - nForRaman >= 0)
                            {
                                sumOfInfluence += (_spectra[nStartIndex] / (_fluorescentSpec[numberOfFluorescentSpecPositions] + _ramanSpec[numberOfFluorescentSpecPositions - nForRaman]));
                            }
                            // Near the start, once the Raman shift would fall before position 0,
                            // only the fluorescent term divides.
                            if (numberOfFluorescentSpecPositions - nForRaman < 0)
                            {
                                sumOfInfluence += (_spectra[nStartIndex] / (_fluorescentSpec[numberOfFluorescentSpecPositions]));
                            }
                        }

                        nForRaman++;
                    }

                    coefficientFluorescentVecs[numberOfFluorescentSpecPositions] = sumOfInfluence;
                }

                //Estimate the Raman spectra coefficient
                for (int numberOfRamanSpecPositions = 0; numberOfRamanSpecPositions < _nSpectralPositions; numberOfRamanSpecPositions++)
                {
                    float sumOfInfluence = 0;
                    int nForFlu = 0;
                    // A stride of nPos+1 walks a diagonal, one position further per spectrum. With
                    // 5 positions, position 0 reads indices 0, 6 and 12.
                    for (int nStartIndex = numberOfRamanSpecPositions; nStartIndex < (_numberOfSpectra) * (_nSpectralPositions); nStartIndex += (_nSpectralPositions + 1))
                    {
                        //We are always looking for lower triangle
                        if (numberOfRamanSpecPositions < (_nSpectralPositions - _numberOfSpectra + 1))
                        {
                            sumOfInfluence += (_spectra[nStartIndex] / (_fluorescentSpec[numberOfRamanSpecPositions + nForFlu] + _ramanSpec[numberOfRamanSpecPositions]));
                        }

                        //When the index exceeds the square extent on any side
                        if (numberOfRamanSpecPositions >= (_nSpectralPositions - _numberOfSpectra + 1))
                        {
                            if (numberOfRamanSpecPositions + nForFlu < _nSpectralPositions)
                            {
                                sumOfInfluence += 0;
                            }

                            if (numberOfRamanSpecPositions + nForFlu > _nSpectralPositions - 1)
                            {
                                sumOfInfluence += 0;
                            }

                        }

                        nForFlu++;
                    }
                    coefficientRamanVecs[numberOfRamanSpecPositions] = sumOfInfluence;
                }

                //This section repeats the _iterations to continuously improve the accuracy of the deconvolution algorithm
                for (int numberOfFluorescentSpecPositions = 0; numberOfFluorescentSpecPositions < _nSpectralPositions; numberOfFluorescentSpecPositions++)
                {
                    // Both coefficient sets are computed from the previous estimates before either
                    // estimate is updated. Merging the loops would mix old and new values.
                    _fluorescentSpec[numberOfFluorescentSpecPositions] = _fluorescentSpec[numberOfFluorescentSpecPositions] * coefficientFluorescentVecs[numberOfFluorescentSpecPositions];
                    _ramanSpec[numberOfFluorescentSpecPositions] = _ramanSpec[numberOfFluorescentSpecPositions] * coefficientRamanVecs[numberOfFluorescentSpecPositions];
                }
            }

            for (int i = 0; i < _ramanSpec.Length; i++)
            {
                // Each result is divided by the spectrum count.
                sResults.FluorescentSpec.Add(_fluorescentSpec[i]/_numberOfSpectra);
                sResults.RamanSpec.Add(_ramanSpec[i]/_numberOfSpectra);
            }

            return sResults;
        }

        /// <summary>
        /// Computes the mean of the array
        /// </summary>
        /// <param name="array">vector input with data</param>
        /// <param name="nElts">number of elements in data vector</param>
        /// <returns></returns>
        public float MeanOfVectorElts(float[] array, int nElts)
        {
            float value = 0;
            for (int i = 0; i < nElts; i++)
            {
                value += array[i];
            }
            // nElts of 0 gives NaN.
            return (value / nElts);
        }

        /// <summary>
        /// Computes the standard deviation of elements of a vector
        /// </summary>
        /// <param name="vec">vector input with data</param>
        /// <param name="nElts">number of element in data vector</param>
        /// <returns></returns>
        public float StandardDeviation(float[] vec, int nElts)
        {
            float meanValue = MeanOfVectorElts(vec, nElts);
            float sdValue = 0;
            for (int i = 0; i < nElts; i++)
                sdValue += (vec[i] - meanValue) * (vec[i] - meanValue);

            // Sample standard deviation, dividing by n-1.
            return (float)Math.Sqrt((sdValue / (nElts - 1)));
        }

        /// <summary>
        /// Finds the minimum of two numbers
        /// </summary>
        /// <param name="a">first value to be compared</param>
        /// <param name="b">second value to be compared</param>
        /// <returns></returns>
        public float MinOfTwoNumbers(float a, float b)
        {
            if (a > b)
                return b;
            else
                return a;
        }
        
        /// <summary>
        /// Finds the minimum of data vector
        /// </summary>
        /// <param name="vec">vector input with data</param>
        /// <param name="nElts">number of element in data vector</param>
        /// <returns></returns>
        public float MinOfVectorElts(float[] vec, int nElts)
        {
            // Starts from vec[0], so nElts must be at least 1 and at most the array length.
            float min = vec[0];
            for (int i = 0; i < nElts; i++)
            {
                min = MinOfTwoNumbers(min, vec[i]);
            }

            return min;
        }
    }

    /// <summary>
    /// Singular Spectrum Enhancement Results
    /// </summary>
    public class SseResults
    {
        /// <summary>
        /// Singular Spectrum Enhancement Results
        /// </summary>
        public SseResults()
        {
            FluorescentSpec = new List<float>();
            RamanSpec = new List<float>();
        }

        /// <summary>
        /// The fluorescent deconvoluted spectrum
        /// </summary>
        public List<float> FluorescentSpec { get; set; }

        /// <summary>
        /// The Raman deconvoluted spectrum
        /// </summary>
        public List<float> RamanSpec { get; set; }
    }
}
