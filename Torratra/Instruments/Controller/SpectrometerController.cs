namespace Torratra.Instruments.Controller
{
    using System;
    using System.Text;
    using Torratra.DataTypes;
    using Torratra.Instruments.Connections;
    using Torratra.Instruments.Devices;

    /// <summary>
    /// The controller of the connected spectrometer: it reads the smart tip on it and builds its QC report.
    /// The last controller made is the current one; each <see cref="Linux" /> device makes one for itself.
    /// </summary>
    public class SpectrometerController
    {
        private readonly Linux _device;

        public SpectrometerController(Linux device)
        {
            this._device = device;
            // The newest controller replaces Current even when another device is still connected;
            // an earlier controller keeps working through its own reference.
            Current = this;
        }

        /// <summary>
        /// Gets the controller of the spectrometer connected last.
        /// </summary>
        public static SpectrometerController Current { get; private set; }

        /// <summary>
        /// Read the smart tip on the spectrometer. Only a NorthFork spectrometer has a smart tip reader; any other,
        /// and a NorthFork spectrometer without a tip, gives a smart tip of type Undefined.
        /// </summary>
        /// <returns>The smart tip</returns>
        public SmartTip GetSmartTip()
        {
            SmartTip smartTip = null;
            if (this._device.IsNorthFork)
            {
                // Wait blocks until the tip has been read, so SmartTip below holds this read and
                // not an earlier one; a failed read surfaces here as an exception.
                this._device.NorthFork.GetSmartTip().Wait();
                smartTip = this._device.NorthFork.SmartTip;
            }

            // Callers never get null: a default SmartTip stands in when there is no NorthFork or
            // no tip was read.
            return smartTip ?? new SmartTip();
        }

        /// <summary>
        /// Build the QC report of the spectrometer: its identity, firmware, state, temperatures, voltages, calibration
        /// and smart tip, each as the spectrometer reports it.
        /// </summary>
        /// <param name="detailed">Whether to add the calibration coefficients and validation, the parameters, the
        /// configuration, the laser levels and the y-axis calibration ratios</param>
        /// <returns>The report, as text</returns>
        public string BuildQCReport(bool detailed)
        {
            var report = new StringBuilder();
            report.AppendLine("QC Report");
            // This is the local time of the computer; the spectrometer's own clock is reported in
            // the "Date and time" section.
            report.AppendLine(string.Format("Created: {0:yyyy-MM-dd HH:mm:ss}", DateTime.Now));

            AppendSection(report, "Serial number", this._device.DeviceSerialNumber);
            AppendSection(report, "Model", this._device.ModelName);
            AppendSection(report, "Firmware", this._device.MqxVersion);
            AppendSection(report, "VCOMM", this._device.VcommVersion);
            AppendSection(report, "Kernel", this._device.LinuxVersion);
            AppendSection(report, "Date and time", this._device.DeviceDateTime);
            AppendSection(report, "Status", this._device.DeviceStatus);
            AppendSection(report, "Interlock", this._device.DeviceInterlock);
            AppendSection(report, "Temperatures", this._device.DeviceTemps);
            AppendSection(report, "Voltages", this._device.DeviceVoltage);
            AppendSection(report, "Laser power", this._device.DeviceLaserPower);
            AppendSection(report, "Integration time", this._device.DeviceIntTime);
            // The calibration date is asked for by a raw command with the quick timeout, and its
            // reply goes through the same error handling as the other sections.
            AppendSection(report, "Calibration date", this._device.Session.StandardTerminated("cal date", this._device.QuickTimeout));

            if (this._device.IsNorthFork)
            {
                // Each report reads the tip afresh and blocks until the read ends.
                var smartTip = this.GetSmartTip();
                report.AppendLine();
                report.AppendLine("[Smart tip]");
                report.AppendLine(string.Format("Type: {0}", smartTip.Type));
                report.AppendLine(string.Format("Part number: {0}", smartTip.PartNumber));
                report.AppendLine(string.Format("Serial number: {0}", smartTip.SerialNumber));
                report.AppendLine(string.Format("Lot number: {0}", smartTip.LotNumber));
                report.AppendLine(string.Format("Manufacture date: {0}", smartTip.ManufactureDate));
                report.AppendLine(string.Format("Expiration date: {0}", smartTip.ExpirationDate));
                report.AppendLine(string.Format("Revision: {0}", smartTip.Revision));
            }

            if (detailed)
            {
                AppendSection(report, "Calibration coefficients", this._device.Session.StandardTerminated("cal params", this._device.QuickTimeout));
                AppendSection(report, "Calibration validation", this._device.DeviceCalValidate);
                AppendSection(report, "Parameters", this._device.DeviceParams);
                AppendSection(report, "Configuration", this._device.DeviceHasAll);
                AppendSection(report, "Laser levels", this._device.DeviceLaserLevels);

                // The ratios are asked for only from a NorthFork spectrometer, and their text is
                // written as it comes back.
                if (this._device.IsNorthFork)
                {
                    report.AppendLine();
                    report.AppendLine("[Y-axis calibration ratios]");
                    report.AppendLine(this._device.NorthFork.GetYCalFactoryRatios());
                }
            }

            return report.ToString();
        }

        /// <summary>
        /// Append a titled section with the spectrometer's reply, or with the error when the command failed.
        /// </summary>
        private static void AppendSection(StringBuilder report, string title, StringResponse response)
        {
            // A blank line separates the sections.
            report.AppendLine();
            report.AppendLine(string.Format("[{0}]", title));
            // The reply is trimmed so that its own trailing line break does not add a second blank
            // line.
            report.AppendLine(response.Error.IsAnError
                ? string.Format("Error: {0} {1}", response.Error.ErrorCode, response.Error.ErrorMessage)
                : response.Response.Trim());
        }
    }
}
