/*
 * Limits Json.NET serialization to a fixed whitelist of property names, with nested types exempt.
 * The serializer asks the resolver for each type's properties, and CreateProperties keeps only the
 * names the list allows.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Torratra.Common
{
    public class SpectrumItemContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Matched against each property's serialized name, not its member name, so a renamed
        /// property needs its JSON name here. Matching is case-sensitive.
        /// </summary>
        readonly List<string> _propertiesToInclude = new List<string>
        {
            "Name",
            "IntTime",
            "SerialNum",
            "AcquireDateTime",
            "Comment",
            "ITemp",
            "FirstWavenumber",
            "Intensities",
            "Calibrated",
            "BatchId",
            "LotId",
            "CasId",
            "Correlations",
            "RefIntensities",
            "MatchScore",
            "AutoInt",
            "Referencing",
            "CalParameters",
            "Baselined",
            "GaussSigma",
            "GaussThreshold",
            "LaserPwr",
            "Wavelength",
            "LdTemp",
            "PcbTemp",
            "Averages",
            "IntensitiesCount",
            "Bins",
            "LastCalDateTime",
            "SourceLibrary",
            "FirmwareVersion",
            "ResolutionFactor",
            "VCOMM_ProcessorSequence",
            "LaserPwrLevel",
            "Mixtures",
            "OperatingProcedure",
            "Tip",
            "Validation",
        };

        protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {
            // Nested types keep all of their properties. For example, a property named Notes on a
            // top-level type is dropped, but the same property on a nested type is serialized.
            return base.CreateProperties(type, memberSerialization).Where(p => type.IsNested || _propertiesToInclude.Contains(p.PropertyName)).ToList();
        }
    }
}
