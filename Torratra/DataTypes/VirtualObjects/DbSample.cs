/*
 * Holds a saved sample with its event, name, device serial number and Unix times, keeping the JSON
 * text in a DbSampleData that points back to the sample, plus its two signature lists. The
 * parameterless constructor builds Data and empties the strings. The full constructor chains to it
 * first, so setting Json and Data.SampleId finds Data in place.
 */
using System;
using System.Collections.Generic;
using Torratra.Common;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.DataTypes.VirtualObjects
{
    /// <summary>
    /// A saved sample; its JSON lives in <see cref="Data" />.
    /// </summary>
    public class DbSample
    {
        public DbSample()
        {
            Name = string.Empty;
            ResultTable = "Default";
            DeviceSerialNum = string.Empty;
            Data = new DbSampleData { Json = string.Empty, Parent = this };
            LevelOneSignatures = new List<DbSampleLevelOneSignature>();
            LevelTwoSignatures = new List<DbSampleLevelTwoSignature>();
        }

        public DbSample(Guid eventId, Guid sampleId, string name, string json, GlobalDateTime created, string deviceSerialNum)
            : this()
        {
            EventId = eventId;
            // The sample and its data share one id through the chained assignment.
            SampleId = Data.SampleId = sampleId;
            Name = name;
            Json = json;
            // A new sample starts with Created equal to Modified, both set to created.UnixTime.
            Created = Modified = created.UnixTime;
            DeviceSerialNum = deviceSerialNum;
        }

        public virtual Guid SampleId { get; set; }

        public virtual Guid EventId { get; set; }

        public virtual string Name { get; set; }

        public virtual int Version { get; set; }

        public virtual long Created { get; set; }

        public virtual long Modified { get; set; }

        public virtual string ResultTable { get; set; }

        public virtual string DeviceSerialNum { get; set; }

        public virtual DbSampleData Data { get; set; }

        /// <summary>
        /// Forwards to Data.Json, so it throws a NullReferenceException if Data is null.
        /// </summary>
        public virtual string Json
        {
            get { return Data.Json; }
            set { Data.Json = value; }
        }

        /// <summary>
        /// Gets or sets the highest signature level (not stored).
        /// </summary>
        public virtual int SignatureLevel { get; set; }

        public virtual IList<DbSampleLevelOneSignature> LevelOneSignatures { get; set; }

        public virtual IList<DbSampleLevelTwoSignature> LevelTwoSignatures { get; set; }
    }

    public class DbSampleData
    {
        public virtual Guid SampleId { get; set; }

        public virtual string Json { get; set; }

        public virtual DbSample Parent { get; set; }
    }
}
