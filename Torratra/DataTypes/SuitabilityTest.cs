using System;

namespace Torratra.DataTypes
{
    /// <summary>
    /// The result of a system suitability test (self test) as the instrument reports it in JSON.
    /// </summary>
    public class SuitabilityTest
    {
        public Guid SstId { get; set; }

        public DateTime Timestamp { get; set; }

        public string DeviceSerialNum { get; set; }

        public string UserName { get; set; }

        public bool Passed { get; set; }

        /// <summary>
        /// Gets or sets whether the calibration tip had expired; the program works it out from
        /// <see cref="SstDeviceMetaData.SmartTipExpireDate" />.
        /// </summary>
        public bool Expired { get; set; }

        public SstDeviceMetaData DeviceMetaData { get; set; }

        /// <summary>
        /// The X axis result has its own Passed, kept apart from the overall Passed of the test.
        /// </summary>
        public SstAxisResult XAxis { get; set; }

        public class SstDeviceMetaData
        {
            /// <summary>
            /// Gets or sets the expiry of the smart tip, in unix seconds.
            /// </summary>
            public long SmartTipExpireDate { get; set; }
        }

        public class SstAxisResult
        {
            public bool Passed { get; set; }
        }
    }
}
