/*
 * Holds barcode text together with four rule objects, one each for batch, container, lot and
 * operation selection. Each rule carries a UseFullBarcode flag, a MatchString, an optional
 * DelimiterMatch (a delimiter plus an index) and an optional SubStringMatch (a start index plus a
 * length). The four rule classes have the same shape and constructor defaults, except that only
 * OpSelect gives MatchString an empty string instead of null.
 */
using System;
using Newtonsoft.Json;

namespace Torratra.DataTypes.OperatingProcedures
{
    /// <summary>
    /// The constructor creates all four rule objects, so none of them is null after construction,
    /// nor after deserializing JSON that omits them. BarCode itself stays null until it is set.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class Barcode
    {
        [JsonConstructor]
        public Barcode()
        {
            // A new random Guid per instance. Stored JSON that carries an Id replaces it.
            Id = Guid.NewGuid();
            LotId = new LotId();
            BatchId = new BatchId();
            Container = new Container();
            OpSelect = new OpSelect();
        }

        public Guid Id { get; set; }
        public BatchId BatchId { get; set; }

        public Container Container { get; set; }

        public LotId LotId { get; set; }

        public OpSelect OpSelect { get; set; }

        public string BarCode { get; set; }
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class OpSelect
    {
        /// <summary>
        /// Unlike BatchId, Container and LotId, this rule starts MatchString as an empty string
        /// rather than null.
        /// </summary>
        [JsonConstructor]
        public OpSelect()
        {
            UseFullBarcode = false;
            // Both match settings stay null until a delimiter or substring setting is assigned.
            DelimiterMatch = null;
            SubStringMatch = null;
            MatchString = string.Empty;
        }

        public bool UseFullBarcode { get; set; }

        public string MatchString { get; set; }

        public DelimiterMatch DelimiterMatch { get; set; }

        public SubStringMatch SubStringMatch { get; set; }
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class BatchId
    {
        [JsonConstructor]
        public BatchId()
        {
            UseFullBarcode = false;
            DelimiterMatch = null;
            SubStringMatch = null;
        }

        public bool UseFullBarcode { get; set; }

        public string MatchString { get; set; }

        public DelimiterMatch DelimiterMatch { get; set; }

        public SubStringMatch SubStringMatch { get; set; }
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class Container
    {
        [JsonConstructor]
        public Container()
        {
            UseFullBarcode = false;
            DelimiterMatch = null;
            SubStringMatch = null;
        }

        public bool UseFullBarcode { get; set; }

        public string MatchString { get; set; }

        public DelimiterMatch DelimiterMatch { get; set; }

        public SubStringMatch SubStringMatch { get; set; }
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class LotId
    {
        [JsonConstructor]
        public LotId()
        {
            UseFullBarcode = false;
            DelimiterMatch = null;
            SubStringMatch = null;
        }

        public bool UseFullBarcode { get; set; }

        public string MatchString { get; set; }

        public DelimiterMatch DelimiterMatch { get; set; }

        public SubStringMatch SubStringMatch { get; set; }
    }



    /// <summary>
    /// Has no constructor, so Delimiter defaults to null and Index to 0.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class DelimiterMatch
    {
        public string Delimiter { get; set; }
        public int Index { get; set; }

    }

    /// <summary>
    /// Both values default to 0 when they are not set.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class SubStringMatch
    {
        public int StartIndex { get; set; }
        public int Length { get; set; }
    }
}
