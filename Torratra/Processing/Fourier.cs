using System;
using System.Linq;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace Torratra.Processing
{
    /// <summary>
    /// Convolution by the Fourier transform.
    /// </summary>
    public static class Fourier
    {
        /// <summary>
        /// Convolves (<paramref name="isign" /> 1) or deconvolves (-1) the data, read as periodic, with a response of
        /// odd length stored in wrap-around order (lag 0 first, then the positive lags, the negative lags last).
        /// </summary>
        public static double[] Convlv(double[] data, double[] response, int isign)
        {
            // n must be at least the response length; shorter data makes the lags overlap or index
            // past the array.
            int n = data.Length;
            int half = response.Length / 2;
            var respond = new Complex[n];
            respond[0] = response[0];
            // With a response of length 5 (half 2), r1 and r2 go to places 1 and 2, and r4 and r3
            // go to n-1 and n-2.
            for (int i = 1; i <= half; i++)
            {
                respond[i] = response[i];
                respond[n - i] = response[response.Length - i];
            }

            var signal = data.Select(x => new Complex(x, 0)).ToArray();
            MathNet.Numerics.IntegralTransforms.Fourier.Forward(signal, FourierOptions.NoScaling);
            MathNet.Numerics.IntegralTransforms.Fourier.Forward(respond, FourierOptions.NoScaling);
            for (int i = 0; i < n; i++)
            {
                // Deconvolving divides by the response's transform, so a zero there gives infinite
                // or NaN values.
                signal[i] = isign >= 0 ? signal[i] * respond[i] : signal[i] / respond[i];
            }
            MathNet.Numerics.IntegralTransforms.Fourier.Inverse(signal, FourierOptions.NoScaling);

            // Neither transform scales, so the result is divided by n once here.
            return signal.Select(x => x.Real / n).ToArray();
        }
    }
}
