/*
 * Holds an archived sample as two linked objects: DbArchiveSample carries the ids, name, creation
 * time and comment, and DbArchiveSampleData carries the JSON. They point to each other through
 * Data and Parent. Json on the outer object reads and writes through Data.
 */
using System;
using Torratra.Common;

namespace Torratra.DataTypes.VirtualObjects
{
    /// <summary>
    /// An earlier version of a sample, kept under the event that replaced it.
    /// </summary>
    public class DbArchiveSample
    {
        public DbArchiveSample()
        {
            // Sets the back link as soon as the object is built, so an instance made by either
            // constructor has both directions of the link.
            Data = new DbArchiveSampleData { Parent = this };
        }

        public DbArchiveSample(Guid eventId, Guid sampleId, string name, string json, GlobalDateTime modified, string deviceSerialNum)
            : this()
        {
            // Gives each id to both objects so the sample and its data carry the same key.
            EventId = Data.EventId = eventId;
            SampleId = Data.SampleId = sampleId;
            Name = name;
            Json = json;
            // Keeps the modification time as unix time in Created; Version and Comment keep their
            // defaults.
            Created = modified.UnixTime;
            DeviceSerialNum = deviceSerialNum;
        }

        public virtual Guid EventId { get; set; }

        public virtual Guid SampleId { get; set; }

        public virtual int Version { get; set; }

        public virtual string Name { get; set; }

        public virtual long Created { get; set; }

        public virtual string Comment { get; set; }

        /// <summary>
        /// Gets or sets the serial number of the device (not stored).
        /// </summary>
        public virtual string DeviceSerialNum { get; set; }

        public virtual DbArchiveSampleData Data { get; set; }

        public virtual string Json
        {
            get { return Data.Json; }
            set { Data.Json = value; }
        }
    }

    public class DbArchiveSampleData
    {
        public virtual Guid EventId { get; set; }

        public virtual Guid SampleId { get; set; }

        public virtual string Json { get; set; }

        public virtual DbArchiveSample Parent { get; set; }
    }
}
