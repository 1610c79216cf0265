namespace Torratra.Instruments.Controller
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// The calibration information.
    /// </summary>
    public class CalibrationInformation
    {
        /// <summary>
        /// Peaks starts as an empty list rather than null so callers can add peaks at once. By
        /// default Json.NET fills this existing list instead of replacing it. The public setter can
        /// still assign null.
        /// </summary>
        public CalibrationInformation()
        {
            this.Peaks = new List<CalibrationPeak>();
        }

        /// <summary>
        /// Gets or sets the peaks.
        /// </summary>
        public List<CalibrationPeak> Peaks { get; set; }

        /// <summary>
        /// The calibration peak.
        /// </summary>
        public class CalibrationPeak
        {
            /// <summary>
            /// Gets or sets the ideal.
            /// </summary>
            public float Ideal { get; set; }

            /// <summary>
            /// Gets or sets the found.
            /// </summary>
            public float Found { get; set; }

            /// <summary>
            /// Gets or sets the delta.
            /// </summary>
            public float Delta { get; set; }
        }
    }
}
