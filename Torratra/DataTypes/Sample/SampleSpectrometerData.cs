using System;
using System.Collections.Generic;

namespace Torratra.DataTypes.Sample
{
    /// <summary>
    /// The instrument a sample was taken on, and its state at that time.
    /// </summary>
    public class SampleSpectrometerData
    {
        public string Model { get; set; }

        /// <summary>
        /// Shown in the sample lists through SampleAdapter.SerialNumber.
        /// </summary>
        public string SerialNumber { get; set; }

        public int Wavelength { get; set; }

        public float LaserTemperature { get; set; }

        public float ImagerTemperature { get; set; }

        public float PcbTemperature { get; set; }

        public List<float> CalibrationParameters { get; set; }

        public DateTime LastCalibrationDateTime { get; set; }
    }
}
