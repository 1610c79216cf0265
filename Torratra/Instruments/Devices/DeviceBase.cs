using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Torratra.Instruments.Connections;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.UserSettings;


namespace Torratra.Instruments.Devices
{
    /// <summary>
    /// This is the base class for device implemenations
    /// </summary>
    public class DeviceBase
    {
        #region Fields & Const

        /// <summary>
        /// Logger category for every SystemLogger call made from this class. Derived classes
        /// declare their own category.
        /// </summary>
        private const string _logger = "Torratra.Instruments.Devices.DeviceBase";
        /// <summary>
        /// Backing field for IsNorthFork. It is a separate field because the setter has a side
        /// effect.
        /// </summary>
        private Boolean _isNorthFork;

        #endregion Fields & Const
        #region Constructors

        /// <summary>
        /// Construct the base class
        /// </summary>
        /// <param name="settings">The user settings</param>
        /// <param name="session">Inbound session - though we really would prefer to ref the AnalyzerCommSession, we require the event subscription</param>
        public DeviceBase(UserSettings settings, IComPortSession session)
        {
            this.Settings = settings;
            this.Session = session;
            // A two-second default wait, used by LoggedCommand, by the obsolete SimpleCommand and
            // by many direct session calls in derived classes.
            this.QuickTimeout = new TimeSpan(0, 0, 0, 2);
            // A sixty-second default wait. Derived classes use it both for the size reply and for
            // the data transfer of a download.
            this.SpectrumDownloadTimeSpan = new TimeSpan(0, 0, 0, 60);
            // By default a jump references first. Callers must clear this to require a manual ref.
            this.ReferenceFirst = true;
            // Assigned to the field, not the property, so construction never creates a NorthFork
            // instance.
            _isNorthFork = false;
        }

        #endregion Constructors
        #region Properties

        /// <summary>
        /// Setting true builds a new NorthFork on the current Session every time. Setting false
        /// leaves any earlier instance in NorthFork rather than clearing it.
        /// </summary>
        public Boolean IsNorthFork
        {
            get
            {
                return _isNorthFork;
            }
            set
            {
                _isNorthFork = value;

                if (_isNorthFork)
                {
                    NorthFork = new NorthFork(this.Session);
                }
            }
        }

        /// <summary>
        /// Null until IsNorthFork has been set to true at least once.
        /// </summary>
        public NorthFork NorthFork { get; private set; }

        /// <summary>
        /// Derived classes choose between the "config" command spellings and the older ones based
        /// on this flag.
        /// </summary>
        public bool IsNewStateCommands { get; set; }

        /// <summary>
        /// Replaced with a new list by every library listing call in Linux, so a reference held
        /// across a listing call goes stale.
        /// </summary>
        public List<String> EnabledLibraryList { get; set; }

        public List<String> DisabledLibraryList { get; set; }

        /// <summary>
        /// When jumping to a wn/mode, should the unit reference first?
        /// A value of True will reference, a false will require a manual
        /// ref to be issued for a system to be referenced.
        /// </summary>
        public bool ReferenceFirst { get; set; }

        /// <summary>
        /// Determines whether the device is acting spectrometer-like or single point like.
        /// This should always be set explicitly to user selected states where possible
        /// as it is used by interface flows to determine how device state is reconciled
        /// and how to interpret the acquired sample spectra.
        /// </summary>
        public bool Continuous { get; set; }

        #endregion Properties
        #region Fields

        /// <summary>
        /// Stored as given; nothing here checks it for null.
        /// </summary>
        protected UserSettings Settings { get; private set; }
        public IComPortSession Session { get; private set; }

        public TimeSpan QuickTimeout { get; set; }

        public TimeSpan SpectrumDownloadTimeSpan { get; set; }

        /// <summary>
        /// Holds the reply of the most recent SimpleCommand. Every command shares it, so read it
        /// right after the call that set it.
        /// </summary>
        protected string TerminalExecutionResponse { get; set; }

        #endregion Fields
        #region Methods
        
        /// <summary>
        /// This method is used by extended device classes to send basic commands in an async await manner.
        /// </summary>
        /// <param name="err">Adhearing to GBE pattern.</param>
        /// <param name="commandToSend">Device command to send.</param>
        protected internal async Task<Tuple<ERR, String>> BaseSendCommandGetStdTerminatedResponse(ERR err, String commandToSend, Int32 timeExtensionMs = 0)
        {
            // Stays empty when err already carries an error or the send throws, so callers always
            // get a non-null string back.
            String response = String.Empty;
            try
            {
                // An incoming error short-circuits: nothing is sent and the same err is returned.
                if (!err.IsAnError)
                {
                    // The session call blocks, so it runs on a pool thread and the awaiting caller
                    // is not held up.
                    await Task.Run(() =>
                    {
                        SystemLogger.Trace(_logger, commandToSend);

                        // A carriage return terminates each command. The reply must be
                        // standard-terminated, and timeExtensionMs is added to the session's wait.
                        err = Session.SendCommandGetResponse(err,
                                                             commandToSend + "\r",
                                                             out response,
                                                             ResponseType.StdTerm,
                                                             0,
                                                             timeExtensionMs);
                    });
                }

                if (err.IsAnError)
                {
                    SystemLogger.Warn(_logger, err.ErrorCode.ToString());
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes DEVICE_READ_ERROR on the same err object, so callers only
                // need to check one error path.
                err.SetError(ErrorCodeEnum.DEVICE_READ_ERROR, String.Format("Command [{0}] failed", commandToSend));
                SystemLogger.Exception(_logger, "BaseSendCommandGetStdTerminatedResponse", ex);
            }

            return new Tuple<ERR, String>(err, response);
        }

        

        /// <summary>
        /// Helper function to wrap some functionality that was repeated everywhere, with the object
        /// executed in an async manner.
        /// </summary>
        /// <param name="command">The command to execute and set as the <see cref="TerminalExecutionResponse"/></param>
        protected virtual async Task<ERR> SimpleCommand(ERR err,String command, Int32 timeOutExtension = 0)
        {

            // An incoming error skips the send and returns err untouched.
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    SystemLogger.Trace(_logger, String.Format("Running command [{0}]", command));

                    try
                    {
                        String result;
                        // Unlike BaseSendCommandGetStdTerminatedResponse, this asks for
                        // ResponseType.None. Whatever text comes back is kept in
                        // TerminalExecutionResponse.
                        err = this.Session.SendCommandGetResponse(err, String.Format("{0}\r", command), out result, ResponseType.None, 0, timeOutExtension);

                        // Overwritten on every call that gets this far, even when the reply is
                        // empty.
                        TerminalExecutionResponse = result;
                    }
                    catch (Exception ex)
                    {
                        String message = String.Format("Command [{0}] failed", command);
                        err.SetError(ErrorCodeEnum.DEVICE_READ_ERROR, message);
                        SystemLogger.Exception(_logger, message, ex);
                    }
                });
            }

            return err;
        }

        /// <summary>
        /// Does nothing unless IsNorthFork is set. An incoming error is passed back unchanged.
        /// </summary>
        public async Task<ERR> ReloadLibraries(ERR err)
        {
            if (!err.IsAnError)
            {
                if (IsNorthFork)
                {
                    await Task.Run(() =>
                    {
                        // Blocks this pool thread on the parameterless overload. That overload
                        // starts from a fresh error, so its result replaces the incoming err.
                        err = ReloadLibraries().Result;
                    });
                }
            }
            return err;
        }

        /// <summary>
        /// Always sends the reload, whatever IsNorthFork is. It ignores any earlier error.
        /// </summary>
        public async Task<ERR> ReloadLibraries()
        {
            ERR err = new ERR(false);
            // Five minutes: 5 × 60 × 1000 = 300000 ms added to the session's wait, because a
            // reload may take far longer than an ordinary command.
            err = await SimpleCommand(err, "lib reload", (Int32)(new TimeSpan(0, 5, 0)).TotalMilliseconds);
            return err;
        }

        /// <summary>
        /// Send a command to the device, getting back the simple terminated response.
        /// </summary>
        /// <param name="command">Command to send, first arg only.</param>
        [Obsolete("This class should be deprecated in favor of the async method.")]
        protected virtual ERR SimpleCommand(String command)
        {
            SystemLogger.Trace(_logger, String.Format("Running command [{0}]", command));

            // Waits QuickTimeout, two seconds unless changed.
            StringResponse response = this.Session.StandardTerminated(command, this.QuickTimeout);
            // TerminalExecutionResponse only changes on success. After a failure it still holds
            // the previous command's text.
            if (!response.Error.IsAnError)
            {
                this.TerminalExecutionResponse = response.Response;
            }
            else
            {
                SystemLogger.Fatal(_logger, String.Format("Failed command {0}", command));
            }

            return response.Error;
        }

        /// <summary>
        /// Send a command to the device, getting back a full string response.
        /// </summary>
        /// <param name="command">Command to send.</param>
        [Obsolete("This class should be deprecated in favor of the async method.")]
        protected virtual StringResponse LoggedCommand(String command)
        {
            SystemLogger.Trace(_logger, String.Format("Running command [{0}]", command));

            // Returns the whole response even on error, so callers can inspect both the text and
            // the error.
            StringResponse response = this.Session.StandardTerminated(command, this.QuickTimeout);
            if (response.Error.IsAnError)
            {
                SystemLogger.Fatal(_logger, String.Format("Failed command {0}", command));
            }

            return response;
        }

        /// <summary>
        /// Refuses what this kind of device cannot do, logging the error.
        /// </summary>
        protected static Task<ERR> Unsupported(ERR err, ErrorCodeEnum code, string message)
        {
            // Always sets the error and logs it. The returned task is already completed.
            err.SetError(code, message);
            err.LogError();
            return Task.FromResult(err);
        }

        #region Properties

        /// <summary>
        /// Obtain the serial number of the device which will get programmed as the unique identifier
        /// for the rest of the program
        /// </summary>
        public StringResponse DeviceSerialNumber
        {
            // Every property in this region sends a command to the device each time it is read, so
            // a debugger watch or a data binding also talks to the instrument.
            get { return LoggedCommand("software serial"); }
        }

        /// <summary>
        /// Get the model name
        /// </summary>
        public StringResponse ModelName
        {
            get { return this.LoggedCommand("software model"); }
        }

        // Get the device firmware (mqx)
        public StringResponse MqxVersion
        {
            get { return this.LoggedCommand("software firmware"); }
        }

        // Get the device VCOMM firmware (mqx)
        public StringResponse VcommVersion
        {
            get { return this.LoggedCommand("a5version"); }
        }

        // Get the device Linux kernel version
        public StringResponse LinuxVersion
        {
            get { return this.LoggedCommand("a5kernelversion"); }
        }

        /// <summary>
        /// This is only valid when working with NIR devices
        /// </summary>
        public StringResponse HasWavelength
        {
            get { return this.LoggedCommand("has wavelength"); }
        }

        /// <summary>
        /// This is valid when working with Dxr and SERS devices
        /// </summary>
        public StringResponse HasRange
        {
            get { return this.LoggedCommand("has range"); }
        }

        /// <summary>
        /// This is only valid when working with SERS devices
        /// </summary>
        public StringResponse HasLaserPwrs
        {
            get { return this.LoggedCommand("has laserpwrs"); }
        }

        /// <summary>
        /// My personal favorite command to obtain the date and time of the unit.
        /// </summary>
        public StringResponse DeviceDateTime
        {
            get { return this.LoggedCommand("datetime"); }
        }

        /// <summary>
        /// This is a very common command and used throughout the system. It returns an overall view fo the device power status
        /// and temperatures.
        /// </summary>
        public StringResponse DeviceStatus
        {
            get { return this.LoggedCommand("status"); }
        }

        /// <summary>
        /// This is a very useful command for CPURT as it outputs the status of the 
        /// calibration of the unit as well as the advanced settings of the device.
        /// Limited use for CPU, but useful extremely for involved CPURT.
        /// </summary>
        public StringResponse DeviceParams
        {
            get { return this.LoggedCommand("params"); }
        }

        /// <summary>
        /// This tells the device to report the current status of the interlock.
        /// </summary>
        public StringResponse DeviceInterlock
        {
            get { return this.LoggedCommand("status magsw"); }
        }

        /// <summary>
        /// This tells the device to report the current status of the voltages.
        /// </summary>
        public StringResponse DeviceVoltage
        {
            get { return this.LoggedCommand("voltages"); }
        }

        /// <summary>
        /// This tells the device to report its unique device ID.
        /// </summary>
        public StringResponse DeviceID
        {
            get { return this.LoggedCommand("ID"); }
        }

        /// <summary>
        /// This tells the device to report its ITemp value.
        /// </summary>
        public StringResponse DeviceITemp
        {
            get { return this.LoggedCommand("ITemp"); }
        }

        /// <summary>
        /// This tells the device to report its ldtemp value.
        /// </summary>
        public StringResponse DeviceLdTemp
        {
            get { return this.LoggedCommand("ldtemp"); }
        }

        /// <summary>
        /// This tells the device to report its cooling status.
        /// </summary>
        public StringResponse DeviceCooling
        {
            get { return this.LoggedCommand("cooling"); }
        }

        /// <summary>
        /// This tells the device to report its fan status.
        /// </summary>
        public StringResponse DeviceFan
        {
            get { return this.LoggedCommand("fan"); }
        }

        /// <summary>
        /// This command tells the device to report 
        /// the available attachments any given device type has.
        /// </summary>
        public StringResponse DeviceHasAll
        {
            get { return this.LoggedCommand("has all"); }
        }

        /// <summary>
        /// This tells the device to report its raster status.
        /// </summary>
        public StringResponse DeviceRaster
        {
            get { return this.LoggedCommand("raster"); }
        }

        /// <summary>
        /// This tells the device to report its shutter status.
        /// </summary>
        public StringResponse DeviceShutter
        {
            get { return LoggedCommand("shutter"); }
        }

        /// <summary>
        /// This tells the device to report its laser power.
        /// </summary>
        public StringResponse DeviceLaserPower
        {
            get { return LoggedCommand("laserpwr"); }
        }

        /// <summary>
        /// This tells the device to turn the laser on.
        /// </summary>
        public StringResponse DeviceLaserOn
        {
            // Reading this property switches the laser on.
            get { return LoggedCommand("laserpwr on"); }
        }

        /// <summary>
        /// This tells the device to turn the laser off.
        /// </summary>
        public StringResponse DeviceLaserOff
        {
            // Reading this property switches the laser off.
            get { return LoggedCommand("laserpwr off"); }
        }

        /// <summary>
        /// This is a CPURT method of the command that shows the current class of 
        /// levels available to this device.
        /// </summary>
        public StringResponse DeviceLaserLevels
        {
            get { return this.LoggedCommand("laserpwr levels show"); }
        }

        /// <summary>
        /// Obtains the current integration time. 
        /// This is valid when working with Dxr and SERS devices.
        /// </summary>
        public StringResponse DeviceIntTime
        {
            get { return LoggedCommand("int_time"); }
        }

        /// <summary>
        /// This command is used to set the calibration value.
        /// This is valid when working with Dxr, NIR and SERS devices.
        /// </summary>
        public StringResponse DeviceCal
        {
            get { return this.LoggedCommand("cal"); }
        }

        /// <summary>
        /// This command is used to query the current calibration configuration screen.
        /// </summary>
        public StringResponse CalScreen
        {
            get { return this.LoggedCommand("cal screen"); }
        }

        /// <summary>
        /// This command is used to query the current calibration values.
        /// </summary>
        public StringResponse DeviceCalValidate
        {
            // Bypasses LoggedCommand to allow a two-minute wait. A failure here is not logged.
            get { return this.Session.StandardTerminated("cal validate", new TimeSpan(0, 2, 0)); }
        }

        /// <summary>
        /// This command is used to obtain the back plate resistance value.
        /// This is valid when working with Dxr, NIR and SERS devices.
        /// </summary>
        public StringResponse DeviceBpr
        {
            get { return this.LoggedCommand("bpr"); }
        }

        /// <summary>
        /// This command is used to obtain ad_read response.
        /// </summary>
        public StringResponse DeviceAdRead
        {
            get { return this.LoggedCommand("ad_read"); }
        }

        /// <summary>
        /// Used to obtain the device temperatures.
        /// </summary>
        public StringResponse DeviceTemps
        {
            get { return LoggedCommand("temps"); }
        }

        /// <summary>
        /// This tells the device to power on to full power.
        /// </summary>
        public StringResponse DevicePowerOn
        {
            // Reading this property powers the device on; DevicePowerOff below powers it off.
            get { return LoggedCommand("power on"); }
        }

        /// <summary>
        /// This tells the device to power off.
        /// </summary>
        public StringResponse DevicePowerOff
        {
            get { return LoggedCommand("power off"); }
        }

        public StringResponse SetLaserClass(Int32 laserClass)
        {
            // The reboot is sent even if setting the class failed, and its reply is discarded.
            // Only the class command's response is returned.
            StringResponse response = this.LoggedCommand("laserpwr class " + laserClass);
            Session.StandardTerminated("reboot", QuickTimeout);
            return response;
        }

        public StringResponse SetSerial(String serialNumber)
        {
            StringResponse response = this.LoggedCommand("Serialnum set  " + serialNumber);
            // The reboot is sent whatever the outcome of the serial command, and its reply is
            // discarded.
            Session.StandardTerminated("reboot", QuickTimeout);
            return response;
        }

        public StringResponse ReadBarcode()
        {
            // A one-minute wait, longer than QuickTimeout. The read is not logged.
            return Session.StandardTerminated("bc read", new TimeSpan(0, 1, 0));
        }
        #endregion Properties
    }
    #endregion Methods
}
