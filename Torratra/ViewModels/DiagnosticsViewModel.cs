/*
 * Runs the spectrometer diagnostics offered to the user: device calibration, a peak-based
 * stability check on a spectrum group, a system suitability self-test, and export of a zipped
 * device support bundle. Each action is a RelayCommand, and three of them share one can-execute
 * check that needs a connected, idle spectrometer. Calibration, the self-test and the support
 * export set IsDeviceBusy on the shared SpectrometerViewModel while they work, and calibration and
 * the self-test also set IsLaserFiring. Results go to message dialogs and, when compliance is on
 * or the self-test runs, to compliance events. A successful calibration starts the suitability
 * test at once.
 */
using MahApps.Metro.Controls.Dialogs;
using WpfComponents;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes;
using Torratra.Helpers;
using Torratra.Instruments.Controller;
using Torratra.Instruments.Devices;
using Torratra.Processing;
using Torratra.Records;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Controllers;

namespace Torratra.ViewModels
{
    public class DiagnosticsViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared spectrometer state; the busy, laser and interlock flags set here are read by
        /// other views and by CanCalibrateDevice.
        /// </summary>
        private readonly SpectrometerViewModel _spectrometerVm;
        private readonly MessageWindows _messageWindows;

        public DiagnosticsViewModel( SpectrometerViewModel spectometerVm, MessageWindows messageWindows)
        {
            _spectrometerVm = spectometerVm;

            _messageWindows = messageWindows;

            // Suitability test and support-file creation reuse CanCalibrateDevice, so all three
            // are disabled together while the device is missing, disconnected or busy.
            CalibrateDeviceCommand = new RelayCommand<object>(CalibrateDevice, CanCalibrateDevice);
            StabilityAnalysisCommand = new RelayCommand<object>(StabilityAnalysis, CanStabilityAnalysis);
            SuitabilityTestCommand = new RelayCommand<object>(SuitabilityTest, CanCalibrateDevice);
            CreateDeviceSupportFileCommand = new RelayCommand<object>(CreateDeviceSupportFile, CanCalibrateDevice);
        }

        #region Device Commands

        /// <summary>
        /// Asks for confirmation, checks the interlock and, on Comqas units, the smart tip, then
        /// calibrates and reports. Success is decided later by whether the final message equals
        /// CalibrateSucceeded. The finally block always clears IsDeviceBusy, including on the early
        /// returns after it.
        /// </summary>
        private async void CalibrateDevice(object param)
        {
            //-- new err structure
            ERR err = new ERR(false);

            // A DeviceProcessor value of 4 skips calibration entirely, before any dialog or flag
            // change.
            if (_spectrometerVm.Spectrometer.DeviceProcessor == 4)
                return;

            try
            {
                // Cleared before the checks; it is set back to true only when the interlock or
                // smart-tip check fails.
                _spectrometerVm.SafetyInterlock = false;
                _spectrometerVm.SpectrometerErrorVisibility = System.Windows.Visibility.Collapsed;

                var settings = new MetroDialogSettings
                {
                    AnimateShow = true,
                    AffirmativeButtonText = ViewModelStrings.CalibrateAffermitaveText
                };
                
                // Choosing the negative button returns here, and the finally block still resets
                // IsDeviceBusy and requeries commands.
                if(await DialogManager.ShowMessageAsync((MahApps.Metro.Controls.MetroWindow)System.Windows.Application.Current.MainWindow, ViewModelStrings.CalibrateDevice, ViewModelStrings.CalibrateDeviceQuestion, MessageDialogStyle.AffirmativeAndNegative, settings) == MessageDialogResult.Negative)
                    return;

                // Set only after the user confirms, so CanCalibrateDevice blocks repeated clicks
                // while calibration runs.
                _spectrometerVm.IsDeviceBusy = true;

                string calibrationMessage = "";
                string eventDetails = "";
                bool isExpired = false;
                //Warn if interlock is not set, fail calibration if smart tip is not a standard and isn't set
                err = await _spectrometerVm.Spectrometer.InterlockStatus(err);

                // On Comqas units the attached smart tip must be the calibration standard. An
                // expired standard does not stop calibration; it only adds the expiry text to the
                // result dialog and event details.
                if (_spectrometerVm.SpectrometerType == SpectrometerType.Comqas)
                 
                {
                    if (_spectrometerVm.SmartTip.Type != AttachmentTipTypes.CalStandard)
                    {
                        err.ErrorCode = ErrorCodeEnum.MT_EC_COMQAS_SMARTTIP_NOTCALIBRATION;
                        err.ErrorMessage = ViewModelStrings.INCORRECT_SMARTTIP_CALIBRATION;
                        eventDetails = ViewModelStrings.CalErrorNoCalStandard;
                        err.IsAnError = true;
                    }
                    else if (Convert.ToDateTime(_spectrometerVm.SmartTip.ExpirationDate) < DateTime.Now)
                    {
                        // Compared against local DateTime.Now after Convert.ToDateTime parses the
                        // tip's expiration date.
                        isExpired = true;
                    }
                }

                // Reached with an error either from the interlock query or from the smart-tip
                // check above; only an error-free state fires the laser.
                if (!err.IsAnError)
                {
                    _spectrometerVm.IsLaserFiring = true;
                    // IsLaserFiring brackets only this awaited call, so it is true exactly while
                    // the device calibrates.
                    err = await _spectrometerVm.Spectrometer.Calibrate(err, 90000);
                    _spectrometerVm.IsLaserFiring = false;
                    if (err.IsAnError)
                    {
                        // A not-calibrated result gets the standard-failure prefix in front of the
                        // device's message; other errors show the device message alone.
                        if (err.ErrorCode.Equals(ErrorCodeEnum.MT_EC_COMQAS_NOTCALIBRATED))
                            calibrationMessage = $"{ViewModelStrings.CalibrateFailedStandard} {err.ErrorMessage}";
                        else
                            calibrationMessage = err.ErrorMessage;
                    }
                    else
                        calibrationMessage = ViewModelStrings.CalibrateSucceeded;

                    StringBuilder sb = new StringBuilder();
                    foreach (var line in _spectrometerVm.Spectrometer.CalibrationResponse)
                    {
                        sb.Append(line.Trim()).Append("\r\n");
                    }                            
                }
                else
                {
                    // An unset interlock gets its own message and event detail; any other error
                    // keeps the device message and the detail set by the smart-tip check.
                    calibrationMessage = err.ErrorCode == ErrorCodeEnum.MT_EC_MINIPAL_INTERLOCK_NOTSET ? ViewModelStrings.CalibrateFailedInterlock : err.ErrorMessage;
                    eventDetails = err.ErrorCode == ErrorCodeEnum.MT_EC_MINIPAL_INTERLOCK_NOTSET ? ViewModelStrings.CalibrateFailedInterlock : eventDetails;
                    _spectrometerVm.SafetyInterlock = true;
                }

                MetroDialogSettings ssettings = new MetroDialogSettings
                {
                    AnimateShow = true
                };

                // The expiry note is appended after a space only when the calibration standard's
                // date has passed.
                await DialogManager.ShowMessageAsync((MahApps.Metro.Controls.MetroWindow)System.Windows.Application.Current.MainWindow, ViewModelStrings.CalibrationResult, calibrationMessage + (isExpired ? " " + ViewModelStrings.CalExpired : ""), MessageDialogStyle.Affirmative, ssettings);

                // Success is detected by string equality with CalibrateSucceeded, which is
                // assigned only when Calibrate returns no error.
                if (calibrationMessage == ViewModelStrings.CalibrateSucceeded)
                {
                    DbEvents calSucc = new DbEvents(EventType.Software, EventAction.DIAGS_CALIBRATESUCCESS, ComplianceController.Singleton().CurrentUser.UserName, _spectrometerVm.SerialNumber, eventDetails + (isExpired? " " +  ViewModelStrings.CalDetailsExpiredTip: ""));
                    // Started without awaiting, so this method goes on to log its event as soon as
                    // SuitabilityTest reaches its first await.
                    SuitabilityTest(new object());
                    // Calibration events are recorded only in compliance mode, while the
                    // suitability test records its event unconditionally.
                    if (GlobalParams.IsCompliance)
                    {
                        ComplianceController.Singleton().EventController.Add(calSucc);
                    }
                }
                else
                {
                    DbEvents calFail = new DbEvents(EventType.Software, EventAction.DIAGS_CALIBRATEFAIL, ComplianceController.Singleton().CurrentUser.UserName, _spectrometerVm.SerialNumber, eventDetails + (isExpired ? " " + ViewModelStrings.CalDetailsExpiredTip : ""));
                    if (GlobalParams.IsCompliance)
                    {
                        ComplianceController.Singleton().EventController.Add(calFail);
                    }
                }
            }
            catch (Exception eX)
            {
                // Exceptions are logged and swallowed; no result dialog is shown for them.
                err.LogException(eX);
            }
            finally
            {
                // Runs on every exit path, including cancellation and the DeviceProcessor early
                // return.
                _spectrometerVm.IsDeviceBusy = false;
                // Makes WPF re-evaluate CanExecute for all commands now that the busy flag is
                // cleared, so the diagnostic buttons become available again.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }
        }

        #endregion

        #region Calibration Commands

        public RelayCommand<object> CalibrateDeviceCommand { get; set; }

        /// <summary>
        /// Returns true only when a spectrometer exists, is connected, and neither the device nor
        /// the view model reports busy.
        /// </summary>
        private bool CanCalibrateDevice(object o)
        {
            if (_spectrometerVm.Spectrometer == null)
                return false;

            if (!_spectrometerVm.Spectrometer.IsConnected)
                return false;

            if (_spectrometerVm.Spectrometer.IsBusy || _spectrometerVm.IsDeviceBusy)
                return false;

            return true;
        }

        #endregion

        #region Stability Analysis

        public RelayCommand<object> StabilityAnalysisCommand { get; private set; }

        /// <summary>
        /// Needs a SpectrumGroup with at least two spectra whose first spectrum is non-null and has
        /// a serial number.
        /// </summary>
        private bool CanStabilityAnalysis(object o)
        {
            SpectrumGroup spectrumGroup = o as SpectrumGroup;

            if (spectrumGroup == null)
                return false;

            if (spectrumGroup.Count <= 1)
                return false;

            if (spectrumGroup.Spectra[0] == null)
                return false;

            if (string.IsNullOrEmpty(spectrumGroup.Spectra[0].SerialNum))
                return false;

            return true;
        }

        /// <summary>
        /// Finds the strongest point of the first spectrum and builds three actual peak positions
        /// around it, then passes them with the fixed expected peaks to SpectralConvert.DeviceQc.
        /// </summary>
        private void StabilityAnalysis(object param)
        {
            // Expected peak positions, in the same order as the three actual positions built
            // below.
            List<double> ExpectedPeaks = new List<double> { 521.7, 1003.6, 2253.7 };
            List<double> ActualPeaks = new List<double>(3);
            

            var spectrum = param as SpectrumGroup;
            if (spectrum != null && spectrum.Count >= 2)
            {
                // Linear scan keeps the first index holding the largest intensity; later equal
                // values do not replace it.
                var intensities = spectrum.Spectra[0].Intensities;
                var maxValue = float.MinValue;
                var indexOfMax = int.MinValue;
                for (int i = 0; i < intensities.Count; i++)
                {
                    if (intensities[i] > maxValue)
                    {
                        maxValue = intensities[i];
                        indexOfMax = i;
                    }
                }
                // Positions are offsets from the maximum index. For a maximum at index 600 the
                // list becomes 468, 600, 1055.
                ActualPeaks.Add(indexOfMax - 132);
                ActualPeaks.Add(indexOfMax);
                ActualPeaks.Add(indexOfMax + 455);
            }
            else
            { _messageWindows.MksMessageOkay("Invalid Data Set", "Data set must contain at least two items.", ""); }

            // Runs on both branches, so for an invalid group it receives whatever spectrum was
            // passed and an empty actual-peak list.
            SpectralConvert.DeviceQc(spectrum, ActualPeaks, ExpectedPeaks);
        }

        #endregion

        #region System Suitability Test

        public RelayCommand<object> SuitabilityTestCommand { get; private set; }

        /// <summary>
        /// Needs the calibration-standard tip, runs the device self-test on a worker task,
        /// evaluates the JSON result, optionally writes it to the diagnostics folder, logs an
        /// event, stores the result, and produces an SST report at a user-chosen path.
        /// </summary>
        private async void SuitabilityTest(object param)
        {
            _messageWindows.MksMessageOkay(ViewModelStrings.SystemSuitabilityTest, ViewModelStrings.PlaceCalStandard, "");
            // The self-test is reached through the acquisition object cast to Linux; the cast
            // yields null for other acquisition types.
            var linux = _spectrometerVm.Spectrometer?._iAcquisition as Linux;
            // The tip is read from SpectrometerController.Current here, not from the view model's
            // SmartTip used by calibration.
            if (SpectrometerController.Current.GetSmartTip().Type != AttachmentTipTypes.CalStandard)
            {
                _messageWindows.MksMessageOkay(ViewModelStrings.SystemSuitabilityTest, ViewModelStrings.SuitabilityFailTip, "");
                return;
            }
            _spectrometerVm.IsDeviceBusy = true;
            _spectrometerVm.IsLaserFiring = true;
            string json = "";
            try
            {
                // The blocking self-test runs off the UI thread; json stays empty if the call
                // throws or NorthFork is null.
                await Task.Factory.StartNew(() => 
                {
                   json = linux.NorthFork?.SelfTest().Response;
                });
            }
            catch (Exception eX)
            {
                new ERR(false).LogException(eX);
            }
            finally
            {
                _spectrometerVm.IsLaserFiring = false;
                _spectrometerVm.IsDeviceBusy = false;
            }
            // Deserialization runs after the busy flags are cleared, so a null result only yields
            // the generic failure message.
            var deserial = JsonTools.Deserialize<SuitabilityTest>(json);
            if (deserial == null)
                _messageWindows.MksMessageOkay(ViewModelStrings.SystemSuitabilityTest, ViewModelStrings.SuitabilityTestFailGeneric, "");
            else
            {
                // Expired compares the current Unix time with the tip expiry date reported in the
                // device metadata.
                deserial.Expired =  (new GlobalDateTime(true)).UnixTime > deserial.DeviceMetaData.SmartTipExpireDate;
                // Pass gives the pass text; a failure whose X axis passed gives the generic
                // failure; an X-axis failure gives the X-axis text.
                var TestMessage = deserial.Passed ? ViewModelStrings.SuitabilityTestPass : deserial.XAxis.Passed ? ViewModelStrings.SuitabilityTestFailGeneric : ViewModelStrings.SuitabilityTestFailXaxis;
                // The newline is appended even when the expiry note is empty.
                TestMessage = TestMessage + "\n" + (deserial.Expired ? ViewModelStrings.CalExpired : "");

                if (_spectrometerVm.EngJsonAvailable)
                {
                    // The raw JSON is kept only when engineering JSON output is enabled, named
                    // like SST_True_serial_yy_MM_dd_HH_mm_ss.json in UTC.
                    File.WriteAllText(Path.Combine(DataLocations.Load().Diagnostics, $"SST_{deserial.Passed}_{_spectrometerVm.SerialNumber}_{DateTime.UtcNow.ToString("yy_MM_dd_HH_mm_ss")}.json"), json);
                }
                _messageWindows.MksMessageOkay(ViewModelStrings.SystemSuitabilityTest, TestMessage, "");

                DbEvents SSTevent = new DbEvents(EventType.Software, deserial.Passed ? EventAction.DIAGS_SSTPASSED : EventAction.DIAGS_SSTFAILED, ComplianceController.Singleton().CurrentUser.UserName, _spectrometerVm.SerialNumber, deserial.Expired ? ViewModelStrings.CalDetailsExpiredTip : "");
                // Unlike calibration, the SST event and the stored result are added whether or not
                // compliance mode is on.
                ComplianceController.Singleton().EventController.Add(SSTevent);
                ComplianceController.Singleton().Database.SstQuery.Add(deserial);

                ReportGenerator repGen= new ReportGenerator();

                RecordHandler recordHandler = new RecordHandler();
                var defaultFilename = $"{ViewModelStrings.SuitabilityReportName}{DateTime.UtcNow.ToString("yy_MM_dd_HH_mm_ss")}";
                // Cancelling or failing the save dialog ends the method after the event and
                // database entry were already recorded.
                var err = recordHandler.SaveReportDialog(new ERR(false), defaultFilename);
                if (err.IsAnError is true) return;
                // The report goes to RecordHandler.LastSaveFilePath, which the save dialog above
                // is expected to set.
                ReportController.Singleton().SSTReport(RecordHandler.LastSaveFilePath, deserial, 
                                                  new User { UserName        = ComplianceController.Singleton().CurrentUser.UserName,
                                                             FullName        = ComplianceController.Singleton().CurrentUser.FullName});
            }
        }
        #endregion

        #region Device Support File
        public RelayCommand<object> CreateDeviceSupportFileCommand { get; private set; }
        /// <summary>
        /// Collects self-test JSON, the factory string and the QC report, writes them with all
        /// stored SST results for this device into a temporary folder, zips that folder to the
        /// chosen path and deletes the folder.
        /// </summary>
        private async void CreateDeviceSupportFile(object param)
        {
            _messageWindows.MksMessageOkay(ViewModelStrings.DeviceSupport, ViewModelStrings.DeviceSupportMessage, "");
            if (SpectrometerController.Current.GetSmartTip().Type != AttachmentTipTypes.CalStandard)
            {
                _messageWindows.MksMessageOkay(ViewModelStrings.DeviceSupport, ViewModelStrings.SuitabilityFailTip, "");
                return;
            }

            // Unlike SuitabilityTest, the laser flag is not raised here although the self-test
            // runs.
            var linux = _spectrometerVm.Spectrometer?._iAcquisition as Linux;
            string SelfTestJson = "";
            string FacGetJson = "";
            string QCReport = "";
            _spectrometerVm.IsDeviceBusy = true;
            try
            {
                // All three reads share one worker task, so an exception in any of them leaves the
                // later strings empty.
                await Task.Factory.StartNew(() =>
                {
                    SelfTestJson = linux.NorthFork?.SelfTest().Response;
                    FacGetJson = linux.NorthFork?.FactoryGetString();
                    QCReport = _spectrometerVm.GetQcReport();
                });
            }
            catch (Exception eX)
            {
                new ERR(false).LogException(eX);
            }
            finally
            {
                _spectrometerVm.IsDeviceBusy = false;
            }
            //Get SST Data
            var testData = JsonTools.Deserialize<SuitabilityTest>(SelfTestJson);
            // Stored results are filtered by the serial number from the fresh self-test; a null
            // testData gives a null key, so no entries match and the DatabaseSST folder is left
            // empty.
            List<DbSst> sstdata = ComplianceController.Singleton().Database.SstQuery.GetAll();
            sstdata = (sstdata.Where(x => x.DeviceSerialNum.Equals(testData?.DeviceSerialNum))).ToList();

            RecordHandler recordHandler = new RecordHandler();
            var defaultFilename = $"{ViewModelStrings.DeviceSupportFile}_{_spectrometerVm.SerialNumber}_{DateTime.UtcNow.ToString("yy_MM_dd_HH_mm_ss")}";
            // The save dialog only chooses the zip destination; nothing is written to disk before
            // it succeeds.
            var err = recordHandler.SaveDeviceSupportDialog(new ERR(false), defaultFilename);
            if (err.IsAnError is true) return;
            // A fixed folder under CommonData serves as scratch space and is removed after
            // zipping.
            string tempDirPath = Path.Combine(DataLocations.Load().CommonData, "DeviceSupport");
            recordHandler.CreateDirectory(tempDirPath);

            File.WriteAllText(Path.Combine(tempDirPath, "SelfTestData.json"), SelfTestJson);
            File.WriteAllText(Path.Combine(tempDirPath, "EEProm.txt"), FacGetJson);
            File.WriteAllText(Path.Combine(tempDirPath, "QCReport.txt"), QCReport);
            Directory.CreateDirectory(Path.Combine(tempDirPath, "DatabaseSST"));
            // Each stored result becomes a file named by its creation time in local time, to the
            // second; two results created in the same second map to one name and the later write
            // replaces the earlier.
            sstdata.ForEach(x => File.WriteAllText(Path.Combine(tempDirPath, "DatabaseSST", DateTimeOffset.FromUnixTimeSeconds(x.Created).ToLocalTime().ToString("yy_MM_dd_HH_mm_ss")), x.Json));
            // Packs the whole scratch folder into the file the save dialog recorded in
            // LastSaveFilePath.
            ZippingTools.FastZipVelvivelDirectory(tempDirPath, RecordHandler.LastSaveFilePath, true, false);
            // Recursive delete removes the scratch copies once the archive exists.
            Directory.Delete(tempDirPath, true);
        }
        #endregion
    }
}
