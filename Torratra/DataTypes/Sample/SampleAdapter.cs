using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.Common;
using Torratra.DataTypes.Enums;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.DataTypes.Sample
{
    /// <summary>
    /// A sample with the users who signed it, as the sample lists show it.
    /// </summary>
    public class SampleAdapter
    {
        /// <param name="sample">The sample.</param>
        /// <param name="levelOne">The users who signed at level one; null for none.</param>
        /// <param name="levelTwo">The users who signed at level two; null for none.</param>
        public SampleAdapter(Sample sample, List<Guid> levelOne, List<Guid> levelTwo)
        {
            Sample = sample;
            // The level is worked out once, here. The signer lists are not kept, so later
            // signatures need a new adapter. Level two wins over level one.
            if (levelTwo != null && levelTwo.Any())
            {
                SignatureLevel = Level.SignedRel;
            }
            else if (levelOne != null && levelOne.Any())
            {
                SignatureLevel = Level.SignedOne;
            }
            else
            {
                SignatureLevel = Level.Unsigned;
            }
        }

        /// <summary>
        /// Deserializes the row's JSON at once.
        /// </summary>
        public SampleAdapter(DbSample dbSample, List<Guid> levelOne, List<Guid> levelTwo)
            : this(JsonTools.Deserialize<Sample>(dbSample.Json), levelOne, levelTwo)
        {
        }

        public Sample Sample { get; set; }

        public Guid SampleId
        {
            get { return Sample.SampleId; }
        }

        public string Name
        {
            get { return Sample.Name; }
        }

        /// <summary>
        /// Gets the time the sample was taken.
        /// </summary>
        public DateTimeOffset DateTime
        {
            // Needs Sample.ComplianceMetaData; Created is converted through GlobalDateTime.
            get { return new GlobalDateTime(Sample.ComplianceMetaData.Created).ToDateTime(); }
        }

        public string SerialNumber
        {
            // Null when the sample has no spectrometer data.
            get { return Sample.SampleSpectrometerData?.SerialNumber; }
        }

        /// <summary>
        /// Gets the name of the best library match or mixture component; empty when there is none.
        /// </summary>
        public string LibraryMatch
        {
            // Results are taken in list order, so the first result that is not a P-value names the
            // match.
            get { return Sample.Results.FirstOrDefault(x => x.ResultType != ResultType.PValue)?.Name ?? string.Empty; }
        }

        /// <summary>
        /// Gets whether the P-value verification passed; null when none was run.
        /// </summary>
        public bool? PredictionMatch
        {
            get { return Sample.PValueResult?.Passed; }
        }

        /// <summary>
        /// Gets the highest signature level (see <see cref="Level" />).
        /// </summary>
        public int SignatureLevel { get; }

        /// <summary>
        /// Gets the highest signature level, as the sample grid shows it.
        /// </summary>
        public int Signed
        {
            // Same number as SignatureLevel, under the name the grid uses.
            get { return SignatureLevel; }
        }
    }
}
