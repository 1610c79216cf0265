using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxbeRo.DataTypes
{
    /// <summary>
    /// Interface for a single spectral sample
    /// </summary>
    [JsonObject]
    public interface ISample
    {
        /// <summary>
        /// Gets the identifier of the sample.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Gets the measurement data.
        /// </summary>
        IList<double> Data { get; }

        /// <summary>
        /// Gets the axis scale on which the sample data is valid to.
        /// </summary>
        IAxisScale AxisScale { get; }
    }
}
