namespace Torratra.DataTypes
{
    /// <summary>
    /// The smart tip on the instrument, as its one-wire memory describes it (the reply to <c>status one_wire</c>).
    /// A tip without that memory, or no tip, is a smart tip of type <see cref="AttachmentTipTypes.Undefined" />.
    /// </summary>
    /// <remarks>
    /// The reply holds a "name: value" line for each value, after two heading lines; the type is on the sixth line,
    /// after the part number, serial number and lot number, and before the dates and the revision.
    /// </remarks>
    public class SmartTip
    {
        public SmartTip()
        {
            // Every other member stays null for an undefined tip.
            Type = AttachmentTipTypes.Undefined;
        }

        /// <summary>
        /// Construct a smart tip from the values of its one-wire memory
        /// </summary>
        /// <param name="type">The tip code (see <see cref="AttachmentTipTypes" />)</param>
        /// <param name="partNumber">The part number</param>
        /// <param name="serialNumber">The serial number</param>
        /// <param name="lotNumber">The lot number</param>
        /// <param name="manufactureDate">The date of manufacture</param>
        /// <param name="expirationDate">The date after which the tip must not be used</param>
        /// <param name="revision">The revision of the tip</param>
        public SmartTip(string type, string partNumber, string serialNumber, string lotNumber, string manufactureDate,
            string expirationDate, string revision)
        {
            int tipCode;
            // A type that is null or not a number leaves tipCode at 0, and AsType gets that 0.
            int.TryParse(type, out tipCode);
            Type = AttachmentTipTypes.Undefined.AsType(tipCode);
            PartNumber = partNumber;
            SerialNumber = serialNumber;
            LotNumber = lotNumber;
            // The dates are kept as the strings the tip reports; nothing here parses or checks
            // them.
            ManufactureDate = manufactureDate;
            ExpirationDate = expirationDate;
            Revision = revision;
        }

        /// <summary>
        /// Members are set only by the constructors.
        /// </summary>
        public AttachmentTipTypes Type { get; private set; }

        public string PartNumber { get; private set; }

        public string SerialNumber { get; private set; }

        public string LotNumber { get; private set; }

        public string ManufactureDate { get; private set; }

        /// <summary>
        /// Gets the expiration date, as the tip reports it.
        /// </summary>
        public string ExpirationDate { get; private set; }

        public string Revision { get; private set; }
    }
}
