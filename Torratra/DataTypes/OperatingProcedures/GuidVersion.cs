/*
 * Identifies an item by Guid and version number, with an optional Name carried alongside. Equality
 * looks at the Guid alone.
 */
using System;
using Newtonsoft.Json;

namespace Torratra.DataTypes.OperatingProcedures
{

    /// <summary>
    /// GuidVersion
    /// Simple object to denote a model.
    /// Name is denote provide to preserve data from library usage
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class GuidVersion
    {
        /// <summary>
        /// Id starts as Guid.Empty and Version as 0, while Name stays null unless the JSON or a
        /// caller sets it.
        /// </summary>
        [JsonConstructor]
        public GuidVersion()
        {
            Id = Guid.Empty;
            Version = 0;
        }

        public GuidVersion(System.Guid id, int version)
        {
            Id = id;
            Version = version;
        }

        /// <summary>
        /// new Guid(string) throws when the text is null or not in a valid Guid format.
        /// </summary>
        public GuidVersion(string id, int version)
        {
            Id = new Guid(id);
            Version = version;
        }

        public GuidVersion(string id, int version, string description)
        {
            Id = new Guid(id);
            Version = version;
            Name = description;
        }

        public Guid Id { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Only Id is compared, so an entry for Guid X version 1 equals one for X version 2, and
        /// List&lt;GuidVersion&gt;.Contains or Remove matches by Guid alone. Null or another type
        /// gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool retval = false;
            if (obj is GuidVersion toCheck)
            {
                retval = Id.Equals(toCheck.Id);
            }

            return retval;
        }

        public string Name { get; set; }
    }
}
