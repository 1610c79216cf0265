/*
 * Describes an attached tip by type, numeric code, display title and serial number, and formats
 * them for display.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Torratra.Common;

namespace Torratra.DataTypes.Sample
{
    [JsonObject(MemberSerialization.OptOut)]
    public class SmartTipInfo
    {
        /// <summary>
        /// The JSON constructor starts from Undefined. Values present in the JSON then replace
        /// TipType, TipCode and Title one by one, so a stored code and title are kept as saved.
        /// </summary>
        [JsonConstructor]
        public SmartTipInfo() : this(AttachmentTipTypes.Undefined)
        {
        }

        public SmartTipInfo(AttachmentTipTypes tipType)
        {
            TipType = tipType;
            TipCode = (int)tipType; // Explicit mapping only
            Title = TipType.AsString();
        }

        public AttachmentTipTypes TipType { get; set; }

        public int TipCode { get; set; }

        public string Title { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// For example, Title "Tip" with SerialNumber "A1" gives "Tip - A1". A null or empty serial
        /// number gives the title alone.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder(Title);
            if (!String.IsNullOrEmpty(SerialNumber))
            {
                s.AppendFormat(" - {0}", SerialNumber);
            }
            return s.ToString();
        }
    }
}
