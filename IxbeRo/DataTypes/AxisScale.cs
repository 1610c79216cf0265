using System;
using System.Runtime.Serialization;

namespace IxbeRo.DataTypes
{
    /// <summary>
    /// AxisScale defines allowed axis values for datasets.
    /// </summary>
    [DataContract]
    public class AxisScale : IAxisScale
    {

        /// <summary>
        /// Gets the minimum value of the axis
        /// </summary>
        [DataMember]
        public decimal Min { get; set; }

        /// <summary>
        /// Gets the maximum value of the axis
        /// </summary>
        [DataMember]
        public decimal Max { get; set; }


        /// <summary>
        /// Gets the steps size of the axis 
        /// </summary>
        [DataMember]
        public decimal Delta { get; set; }


        /// <summary>
        /// Gets the count o variables for the axis
        /// </summary>
        public int VariableCount => (int)((Max - Min) / Delta) + 1;



        /// <summary>
        /// Initializes a new instance of the <see cref="AxisScale" /> class.
        /// </summary>
        /// <param name="min">The minimum value of the axis</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="delta">The step size</param>
        /// <exception cref="ArgumentException">
        /// min>=max
        /// or
        /// delta==0
        /// or 
        /// difference between min and max is no integer multiple delta
        /// </exception>
        public AxisScale(decimal min, decimal max, decimal delta)
        {
            // Bounds must differ and rise; equal min and max is rejected too, so the range is
            // never empty.
            if (min >= max)
            {
                throw new ArgumentException("max < min");
            }
            // This check must come before the remainder test, because decimal % 0 throws
            // DivideByZeroException instead of this ArgumentException.
            if (delta == 0)
            {
                throw new ArgumentException("delta == 0");
            }
            // The range must be a whole number of steps. For example, 400 to 2300 with step 1
            // gives 1900 % 1 = 0, so it is accepted with 1901 variables, while 0 to 1 with step
            // 0.3 leaves 0.1 and is rejected.
            if ((max - min) % delta != 0)
            {
                throw new ArgumentException("range is no multiple of delta");
            }

            // The checks run only here, so later assignments through the public setters skip them.
            Min = min;
            Max = max;
            Delta = delta;
        }
    }
}
