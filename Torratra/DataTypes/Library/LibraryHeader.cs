using System;

namespace Torratra.DataTypes.Library
{
    /// <summary>
    /// The header of the instrument's library file (JSON).
    /// </summary>
    public class LibraryHeader
    {
        /// <summary>
        /// For deserialization.
        /// </summary>
        public LibraryHeader()
        {
        }

        /// <summary>
        /// Requires ComplianceMetaData and Samples to be set. Count is what Library(byte[]) loops
        /// over, so it must match the samples written after the header.
        /// </summary>
        public LibraryHeader(Library library)
        {
            Id = library.Id;
            Name = library.Name;
            Version = library.Version;
            Created = library.ComplianceMetaData.Created;
            Modified = library.ComplianceMetaData.LastModified;
            Description = library.Description;
            Process = library.Process;
            Count = library.Samples.Count;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the creation time in unix seconds.
        /// </summary>
        public long Created { get; set; }

        /// <summary>
        /// Gets or sets the time of the last change in unix seconds.
        /// </summary>
        public long Modified { get; set; }

        public string Description { get; set; }

        public int Process { get; set; }

        /// <summary>
        /// Gets or sets the number of samples that follow the header.
        /// </summary>
        public int Count { get; set; }
    }
}
