namespace Torratra.DataTypes
{
    /// <summary>
    /// Whether a call succeeded, with a message for the user.
    /// </summary>
    public class RetVal
    {
        /// <summary>
        /// Leaves Successful false and Message null.
        /// </summary>
        public RetVal()
        {
        }

        /// <summary>
        /// Message stays null until set.
        /// </summary>
        public RetVal(bool successful)
        {
            Successful = successful;
        }

        public bool Successful { get; set; }

        public string Message { get; set; }
    }
}
