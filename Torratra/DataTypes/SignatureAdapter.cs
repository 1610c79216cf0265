/*
 * Holds one signature's level, time, signer, reason and comment as read-only values for display,
 * turning the stored long time into a DateTimeOffset through GlobalDateTime when constructed.
 */
using System;
using Torratra.Common;

namespace Torratra.DataTypes
{
    /// <summary>
    /// A signature as the signature grids and reports show it.
    /// </summary>
    public class SignatureAdapter
    {
        public SignatureAdapter(int level, long created, Guid user, string userName, string reason, string comment)
        {
            // The level is kept as given, with no check against the Level constants.
            Level = level;
            Created = new GlobalDateTime(created).ToDateTime();
            UserGuid = user;
            UserName = userName;
            Reason = reason;
            Comment = comment;
        }

        public int Level { get; }

        public DateTimeOffset Created { get; }

        public string UserName { get; }

        public string Reason { get; }

        public string Comment { get; }

        public Guid UserGuid { get; }
    }
}
