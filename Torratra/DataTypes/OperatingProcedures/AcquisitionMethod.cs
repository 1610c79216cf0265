/*
 * Holds the acquisition settings of an operating procedure as one JSON-serialisable object:
 * integration time, laser power, averaging, reference, raster, delay, measurement count and tip
 * setting. The parameterless constructor supplies the defaults. Because it is also the JSON
 * constructor, any property missing from stored JSON keeps that default. Copy overwrites every
 * property from another instance, and Equals compares every property.
 */
using Newtonsoft.Json;
using Torratra.Common;
using System;

namespace Torratra.DataTypes.OperatingProcedures
{
    /// <summary>
    /// AcqMethod1 class has a parameter for each and every combination of settings rounded to 1 decimal place.
    /// Exposure Time    Laser Power     Avg     BkgrOn    UseBBL   Raster   Delay  NumofMeasurements 
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class AcquisitionMethod
    {
        /// <summary>
        /// Newtonsoft runs this constructor first and then assigns the values it finds in the JSON,
        /// so these assignments give the values of properties absent from it.
        /// </summary>
        [JsonConstructor]
        public AcquisitionMethod()
        {
            // Each instance gets a new random Guid. Copy replaces it with the source's, and Equals
            // compares it, so two methods with identical settings but different Guids are not
            // equal.
            Guid = Guid.NewGuid();
            Calibrated = true;
            AutoIntegration = false;
            IntegrationTime = 0.2f;
            LaserPower = 5;
            Reference = true;
            ReferenceOnce = false;
            Count = 1;
            DelayTime = 0.0f;
            Raster = true;
            // InternalAverages and Count both start at 1, so by the meanings in their own comments
            // a default method takes one measurement with one average.
            InternalAverages = 1;
            SmartTip = 0;
        }

        public Guid Guid { get; set; }

        /// <summary>
        /// InternalAverages == # of averages
        /// </summary>
        public int InternalAverages { get; set; }

        public bool Calibrated { get; set; }

        public bool AutoIntegration { get; set; }

        public float IntegrationTime { get; set; }

        public int LaserPower { get; set; }

        public bool Reference { get; set; }

        public bool ReferenceOnce { get; set; }

        /// <summary>
        /// count = # of measurements
        /// </summary>
        public int Count { get; set; }

        public float DelayTime { get; set; }

        public bool Raster { get; set; }

        public int SmartTip { get; set; }


        /// <summary>
        /// Copy acquisition method
        /// </summary>
        /// <param name="oldAcquisitionMethod">old acquisition method</param>
        public void Copy(AcquisitionMethod oldAcquisitionMethod)
        {
            // Requires a non-null source. Every property, the identity Guid included, is
            // overwritten, so after Copy this instance carries the source's identity rather than
            // its own.
            Guid = oldAcquisitionMethod.Guid.CloneObject<Guid>();
            Calibrated = oldAcquisitionMethod.Calibrated.CloneObject<bool>();
            AutoIntegration = oldAcquisitionMethod.AutoIntegration.CloneObject<bool>();
            IntegrationTime = oldAcquisitionMethod.IntegrationTime.CloneObject<float>();
            LaserPower = oldAcquisitionMethod.LaserPower.CloneObject<int>();
            Reference = oldAcquisitionMethod.Reference.CloneObject<bool>();
            ReferenceOnce = oldAcquisitionMethod.ReferenceOnce.CloneObject<bool>();
            Count = oldAcquisitionMethod.Count.CloneObject<int>();
            DelayTime = oldAcquisitionMethod.DelayTime.CloneObject<float>();
            Raster = oldAcquisitionMethod.Raster.CloneObject<bool>();
            InternalAverages = oldAcquisitionMethod.InternalAverages.CloneObject<int>();
            SmartTip = oldAcquisitionMethod.SmartTip;
        }


        /// <summary>
        /// Returns false for null or any object that is not an AcquisitionMethod. Otherwise it ANDs
        /// the equality of all twelve properties. Floats are compared exactly, e.g. IntegrationTime
        /// 0.2f against 0.2f is equal but 0.2f against 0.21f is not.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool retval = false;
            if (obj is AcquisitionMethod toCheck)
            {
                retval = Guid == toCheck.Guid;
                retval &= Calibrated == toCheck.Calibrated;
                retval &= AutoIntegration == toCheck.AutoIntegration;
                retval &= IntegrationTime == toCheck.IntegrationTime;
                retval &= LaserPower == toCheck.LaserPower;
                retval &= Reference == toCheck.Reference;
                retval &= ReferenceOnce == toCheck.ReferenceOnce;
                retval &= Count == toCheck.Count;
                retval &= DelayTime == toCheck.DelayTime;
                retval &= Raster == toCheck.Raster;
                retval &= InternalAverages == toCheck.InternalAverages;
                retval &= SmartTip == toCheck.SmartTip;
            }

            return retval;
        }
    }
}
