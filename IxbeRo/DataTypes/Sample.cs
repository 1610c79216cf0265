using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IxbeRo.DataTypes
{
    /// <summary>
    /// A spectral sample
    /// </summary>
    [JsonObject]
    public class Sample : ISample
    {
        /// <summary>
        /// Gets the measurement data.
        /// </summary>
        public IList<double> Data { get; set; }

        /// <summary>
        /// Gets the identifier of the sample.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets the axis scale on which the sample data is valid to.
        /// </summary>
        public IAxisScale AxisScale { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Sample" /> class.
        /// </summary>
        /// <param name="name">The name of the sample.</param>
        /// <param name="data">The measurement data.</param>
        /// <param name="axis">The axis scale of the measurement data.</param>
        /// <exception cref="ArgumentException">If data length does not match the length implied by the axis scale.</exception>
        public Sample(string name, IList<double> data, IAxisScale axis)
        {
            // The data length must equal the axis variable count; for an axis from 400 to 2300
            // with step 1 that is 1901 values. A null axis or null data throws before this check.
            if (axis.VariableCount != data.Count)
            {
                throw new ArgumentException($"axis and data have unequal length axis :{axis.VariableCount} data: {data.Count}");
            }
            // The name is not validated and may be null or duplicated.
            Identifier = name;
            Data = data;
            AxisScale = axis;

        }
        /// <summary>
        /// Initializes a new empty instance of the <see cref="Sample" /> class.
        /// </summary>
        public Sample()
        {
            // Only the axis is set here, with 1901 variables; Data and Identifier stay null.
            AxisScale = new AxisScale(400,2300,1);
        }
    }
}
