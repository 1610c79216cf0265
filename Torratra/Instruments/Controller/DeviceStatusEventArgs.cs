namespace Torratra.Instruments.Controller
{
    /// <summary>
    /// Arguments for device status changes
    /// </summary>
    public class DeviceStatusEventArgs
    {
        #region Fields

        #endregion

        #region Constructors and Destructors

        public DeviceStatusEventArgs(bool isBusy)
        {
            this.IsBusy = isBusy;
            // A busy-state update still carries an Error, built from false, so readers need not
            // check which constructor was used.
            this.Error = new DataTypes.ERR(false);
        }

        public DeviceStatusEventArgs(DataTypes.ERR error)
        {
            // An error report always clears IsBusy. Error can only be set here, unlike IsBusy.
            this.IsBusy = false;
            this.Error = error;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether is busy.
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// The error.
        /// </summary>
        public DataTypes.ERR Error { get; private set; }

        #endregion
    }
}
