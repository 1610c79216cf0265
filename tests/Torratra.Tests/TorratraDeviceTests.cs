/*
 * Drives TorratraDevice against SimulatedSpectrometer instances. Each test creates a simulator on
 * a COM port name, then connects to it with the Connected helper. The tests cover connecting and
 * disconnecting with the identity read for each simulated kind, acquisitions with autosave, and
 * uploading, listing, downloading and deleting user libraries. They also cover raw terminal
 * commands, interlock and calibration errors, and downloading device logs and building the QC
 * report. Each test uses its own port name. Assertions read both the driver's properties and the
 * commands, files and flags the simulator records.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torratra.DataTypes;
using Torratra.DataTypes.UserSettings;
using Torratra.Instruments.Controller;
using Torratra.Instruments.Devices;
using Torratra.Instruments.Simulation;
using Torratra.Records;
using Xunit;

namespace Torratra.Tests
{
    /// <summary>
    /// The instrument jobs of the program's spectrometer (TorratraDevice, the object behind SpectrometerViewModel) on a
    /// simulated spectrometer plugged into a COM port.
    /// </summary>
    public class TorratraDeviceTests
    {
        /// <summary>
        /// Creates the driver with the given settings, or with defaults when none are given, and
        /// fails the test if Connect returns an error. Accepts either a bare port such as "COM33"
        /// or a display string with the port in parentheses.
        /// </summary>
        private static async Task<TorratraDevice> Connected(string comPort, UserSettings settings = null)
        {
            var spectrometer = new TorratraDevice(settings ?? new UserSettings(), new SpecializedDevicesSettings());
            Assert.False((await spectrometer.Connect(new ERR(false), comPort)).IsAnError);
            return spectrometer;
        }

        /// <summary>
        /// Wavenumber of the highest intensity: FirstWavenumber plus the index of the maximum. For
        /// example, a start of 200 and a maximum at index 801 give 1001.
        /// </summary>
        private static int PeakWavenumber(SpectrumItem spectrum)
        {
            return spectrum.FirstWavenumber + spectrum.Intensities.IndexOf(spectrum.Intensities.Max());
        }

        [Fact]
        public async Task ConnectMakesTheDeviceClassOfTheProcessorAndReadsTheIdentity()
        {
            // The simulator's smart tip memory is what the current controller reads back near the
            // end of this test.
            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM32")
            {
                Tip = new SimulatedSpectrometer.SmartTipMemory { PartNumber = "ST-7", SerialNumber = "T7", Type = 3 }
            };
            var spectrometer = await Connected("NorthFork (COM32)");

            Assert.True(spectrometer.IsConnected);
            Assert.True(device.SoftwareOn);
            // The test ties this simulated kind to processor value 1, the Linux acquisition class,
            // a profiler and no line scan acquisition.
            Assert.Equal(1, spectrometer.DeviceProcessor);
            var linux = Assert.IsType<Linux>(spectrometer._iAcquisition);
            Assert.IsType<Profiler>(spectrometer.ProfilerAcquisition);
            Assert.Null(spectrometer.LineScanAcquisition);
            Assert.Equal("NorthFork", spectrometer.Model);
            Assert.Equal(SpectrometerType.NorthFork, spectrometer.SpectrometerType);
            Assert.Equal("NF21-0042", spectrometer.SerialNumber);
            // class 3 (3B) lets the sync put the procedures of point-and-shoot tips on the device
            Assert.Equal(3, spectrometer.LaserClass);
            Assert.Equal(new[] { "5.1.2", "0.78", "4.14.98", "1.4.0" },
                new[] { spectrometer.MqxVersion, spectrometer.VcommVersion, spectrometer.KernelVersion, spectrometer.WagonHoundVersion }.Select(v => v.ToString()));
            Assert.Equal(new Version(5, 1, 2), linux.MqxFoxCreekFirmwareVersion);
            Assert.Equal(785, linux.Wavelength);
            Assert.Equal(200, linux.FirstWavenumber);
            // the current controller is the device's, which reads its smart tip
            Assert.Equal("T7", SpectrometerController.Current.GetSmartTip().SerialNumber);

            Assert.False((await spectrometer.Disconnect(new ERR(false))).IsAnError);
            Assert.False(spectrometer.IsConnected);
            // Disconnecting must also switch the simulator's software flag off.
            Assert.False(device.SoftwareOn);

            // The simulator object is not kept. Constructing it is all the test needs for the port
            // to answer.
            new SimulatedSpectrometer(SpectrometerKind.FoxCreek, "COM33");
            var benchtop = await Connected("COM33");
            Assert.Equal(2, benchtop.DeviceProcessor);
            // The acquisition class is checked by type name rather than with Assert.IsType.
            Assert.Equal("Mqx", benchtop._iAcquisition.GetType().Name);
            Assert.NotNull(benchtop.LineScanAcquisition);
            Assert.Null(benchtop.ProfilerAcquisition);
            Assert.Equal("Morpheus Raman", benchtop.Model);
            Assert.Equal("2.40", benchtop.MqxVersion.ToString());
            // This kind reports no separate version, so VcommVersion stays an empty Version.
            Assert.Equal(new Version(), benchtop.VcommVersion);

            new SimulatedSpectrometer(SpectrometerKind.Handheld, "COM34");
            var handheld = await Connected("Mira M-1 (COM34)");
            Assert.Equal(4, handheld.DeviceProcessor);
            Assert.Equal("MqxHandheld", handheld._iAcquisition.GetType().Name);
            Assert.Equal("HH18-0530", handheld.SerialNumber);

            var nothing = new TorratraDevice(new UserSettings(), new SpecializedDevicesSettings());
            // No simulator was created on COM98, so Connect returns CommunicationPortErros and the
            // driver stays disconnected.
            Assert.Equal(ErrorCodeEnum.CommunicationPortErros, (await nothing.Connect(new ERR(false), "COM98")).ErrorCode);
            Assert.False(nothing.IsConnected);
        }

        [Fact]
        public async Task AcquisitionsTakeTheSettingsGivenOrTheOperatingProcedureAndAreAutoSaved()
        {
            var folder = Path.Combine(Path.GetTempPath(), "autosave-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Autosave names files as prefix plus a counter padded to ZerosPadding digits. With
            // "*ALL", the first acquisition should write Scan000 in every supported format.
            var settings = new UserSettings
            {
                AutoSaveSettings = { AutoSaveOn = true, Prefix = "Scan", ZerosPadding = 3, FileType = "*ALL", SaveDirectory = folder }
            };
            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM35") { Sample = "Polystyrene" };
            var spectrometer = await Connected("COM35", settings);

            // Of the positional arguments, the assertions below tie 3 to laser power level, 2 to
            // averages and 0.5 to integration time.
            var err = await spectrometer.InitiateAcquisition(new ERR(false), 3, "On", true, true, true, false, 2, 0, 0.5, 5, false);
            // StartAcquisition takes the ERR that InitiateAcquisition returned.
            err = await spectrometer.StartAcquisition(err, false);
            Assert.False(err.IsAnError);
            var spectrum = spectrometer.LastStoredAcquisition;
            Assert.Equal(0.5, spectrum.IntTime);
            Assert.Equal(2, spectrum.Averages);
            Assert.Equal(3, spectrum.LaserPwrLevel);
            // The simulated sample's strongest peak must land within two wavenumbers of 1001.
            Assert.InRange(PeakWavenumber(spectrum), 999, 1003);
            Assert.Equal(new[] { "Scan000.rmn", "Scan000.spc", "Scan000.txt" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(x => x));
            // Loading the saved .rmn file back checks that the autosave holds the same spectrum
            // name.
            var saved = new RecordHandler();
            saved.LoadRmnFile(Path.Combine(folder, "Scan000.rmn"));
            Assert.Equal(spectrum.Name, saved.LoadedRmn.Single().Name);

            var op = Guid.NewGuid();
            // Changing FileType on the same settings object takes effect on the next acquisition
            // without reconnecting.
            settings.AutoSaveSettings.FileType = "SPC";
            Assert.False((await spectrometer.StartOpAcquisition(new ERR(false), true, op)).IsAnError);
            // The procedure GUID is sent to the device in a "sample" command, which the simulator
            // logs.
            Assert.Contains("sample " + op, device.Commands);
            Assert.Equal(op.ToString(), spectrometer.LastStoredAcquisition.OperatingProcedure.Guid);
            // The counter has moved to 001, and only the SPC format is written.
            Assert.True(File.Exists(Path.Combine(folder, "Scan001.spc")));
            Assert.False(File.Exists(Path.Combine(folder, "Scan001.rmn")));

            // no folder chosen (the default, or Choose cancelled): the user's Documents folder
            var prefix = "Scan" + Guid.NewGuid().ToString("N");
            settings.AutoSaveSettings.SaveDirectory = null;
            settings.AutoSaveSettings.Prefix = prefix;
            // The random prefix keeps this file name from clashing with anything already in the
            // Documents folder, and finally removes the file again.
            var documentsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), prefix + "000.spc");
            try
            {
                Assert.False((await spectrometer.StartOpAcquisition(new ERR(false), true, op)).IsAnError);
                Assert.True(File.Exists(documentsFile));
            }
            finally
            {
                File.Delete(documentsFile);
            }

            // an MQX benchtop: the spectrum is read and made with the device's identity
            new SimulatedSpectrometer(SpectrometerKind.FoxCreek, "COM36") { Sample = "Polystyrene" };
            var benchtop = await Connected("COM36");
            err = await benchtop.InitiateAcquisition(new ERR(false), 3, "On", true, true, false, false, 1, 0, 1.0, 5, false);
            Assert.False((await benchtop.StartAcquisition(err, false)).IsAnError);
            // The serial number is the simulator's identity, not a value from the settings.
            Assert.Equal("FC19-0117", benchtop.LastStoredAcquisition.SerialNum);
            Assert.Equal(200, benchtop.LastStoredAcquisition.FirstWavenumber);
            Assert.InRange(PeakWavenumber(benchtop.LastStoredAcquisition), 999, 1003);
        }

        [Fact]
        public async Task UserLibrariesAreUploadedListedDownloadedAndDeleted()
        {
            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM37") { Sample = "Ethanol" };
            var spectrometer = await Connected("COM37");
            // Acquires without a prior InitiateAcquisition call, then renames the spectrum so the
            // later download can be matched by name.
            await spectrometer.StartAcquisition(new ERR(false), false);
            var measured = spectrometer.LastStoredAcquisition;
            measured.Name = "Ethanol 70%";

            Assert.False((await spectrometer.UploadUserLibrary(new ERR(false), "Solvents", new[] { measured })).IsAnError);
            // Uploading ends by sending "lib reload" to the device.
            Assert.Equal("lib reload", device.Commands.Last());
            Assert.False((await spectrometer.ListUserLibraries(new ERR(false))).IsAnError);
            // The simulator already holds a "Reference" library, so the list has two entries after
            // the upload.
            Assert.Equal(new[] { "Reference", "Solvents" }, spectrometer.EnabledLibraryList.OrderBy(x => x));

            Assert.False((await spectrometer.ListUserLibraryContents(new ERR(false), "Solvents", true)).IsAnError);
            var file = Assert.Single(spectrometer.CurrentUserLibraryContents);
            Assert.False((await spectrometer.DownloadUserSpectra(new ERR(false), "Solvents", file, true)).IsAnError);
            var downloaded = Assert.Single(spectrometer.LastDownloadedSpectraList);
            Assert.Equal("Ethanol 70%", downloaded.Name);
            // The intensities must come back unchanged after the round trip through the device.
            Assert.Equal(measured.Intensities, downloaded.Intensities);

            Assert.False((await spectrometer.DeleteLibrary(new ERR(false), "Solvents", true)).IsAnError);
            // Deleting a library removes every file under its folder from the simulator.
            Assert.DoesNotContain(device.Files.Keys, k => k.Contains("/Solvents/"));
            // the acquisitions not yet synced
            Assert.Contains(device.Files.Keys, k => k.Contains("/.recent/"));
            // The same call also clears the ".recent" folder, here with false as the last
            // argument.
            Assert.False((await spectrometer.DeleteLibrary(new ERR(false), ".recent", false)).IsAnError);
            Assert.DoesNotContain(device.Files.Keys, k => k.Contains("/.recent/"));
        }

        [Fact]
        public async Task ATerminalCommandGoesToTheDeviceAndItsReplyComesBack()
        {
            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM38");
            var spectrometer = await Connected("COM38");

            // The first call sets the laser diode temperature. The second query must report that
            // set point.
            await spectrometer.BaseSendCommandGetStdTerminatedResponse(new ERR(false), "ldtemp 26.5");
            var reply = await spectrometer.BaseSendCommandGetStdTerminatedResponse(new ERR(false), "ldtemp");
            Assert.False(reply.Item1.IsAnError);
            // The reply is returned exactly as the device sent it, including line breaks and the
            // closing ">" prompt.
            Assert.Equal("\r\nLD TEMP: 26.8 C  SET = 26.5 C\r\n\r\n>", reply.Item2);

            // SendGenericCommand returns no reply, so the effect is checked on the simulator's
            // Method field.
            await spectrometer.SendGenericCommand("method 1");
            Assert.Equal(1, device.Method);
        }

        [Fact]
        public async Task TheInterlockIsCheckedAndTheCalibrationRunsOnTheStandardOnly()
        {
            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM39") { Sample = "Polystyrene" };
            var spectrometer = await Connected("COM39");
            // A new simulator has its interlock closed, so the status check passes.
            Assert.False((await spectrometer.InterlockStatus(new ERR(false))).IsAnError);

            device.InterlockClosed = false;
            Assert.Equal(ErrorCodeEnum.MT_EC_MINIPAL_INTERLOCK_NOTSET, (await spectrometer.InterlockStatus(new ERR(false))).ErrorCode);
            // With the interlock open, an operating procedure acquisition fails with INTERLOCK and
            // no spectrum is stored.
            Assert.Equal(ErrorCodeEnum.INTERLOCK, (await spectrometer.StartOpAcquisition(new ERR(false), true, Guid.NewGuid())).ErrorCode);
            Assert.Null(spectrometer.LastStoredAcquisition);
            // Calibration is refused while the interlock is open.
            Assert.Equal(ErrorCodeEnum.MT_EC_COMQAS_NOTCALIBRATED, (await spectrometer.Calibrate(new ERR(false), 90000)).ErrorCode);

            device.InterlockClosed = true;
            device.Sample = "Ethanol";
            var err = await spectrometer.Calibrate(new ERR(false), 90000);
            Assert.Equal(ErrorCodeEnum.MT_EC_COMQAS_NOTCALIBRATED, err.ErrorCode);
            // With the interlock closed but the wrong sample in place, calibration fails with a
            // message naming the missing standard.
            Assert.Contains("Calibration standard not found", err.ErrorMessage);

            device.Sample = "Polystyrene";
            var before = device.LastCalibration;
            Assert.False((await spectrometer.Calibrate(new ERR(false), 90000)).IsAnError);
            var lines = spectrometer.CalibrationResponse.ToList();
            // A successful calibration returns seven response lines: a peak line at index 1 and a
            // CHI-SQUARE line last.
            Assert.Equal(7, lines.Count);
            Assert.StartsWith("PEAK 1001.0 FOUND 100", lines[1]);
            Assert.StartsWith("CHI-SQUARE: ", lines.Last());
            // The simulator's LastCalibration value must increase, showing that a new calibration
            // was recorded.
            Assert.True(device.LastCalibration > before);
        }

        [Fact]
        public async Task TheDeviceLogsAreDownloadedIntoAFileAndTheQcReportIsBuilt()
        {
            new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM40");
            var spectrometer = await Connected("COM40");

            // GetTempFileName creates an empty file, which the download then fills.
            var path = Path.GetTempFileName();
            // A completed download is expected to return false here.
            Assert.False(await spectrometer.DownloadLogFiles(path));
            var log = File.ReadAllText(path);
            // The log is expected to begin with the lines "software on" and "has processor".
            Assert.StartsWith("software on\nhas processor\n", log);
            Assert.Contains("----- end [NorthFork0] -----------", log);

            var report = spectrometer.GetQcReport(false);
            // Each QC report section is a bracketed heading, a new line, then the value read from
            // the device.
            Assert.Contains("[Serial number]" + Environment.NewLine + "NF21-0042", report);
            Assert.Contains("[Interlock]" + Environment.NewLine + "MAGSW: SAFE", report);
            // No section may hold an error entry, so every query must have been answered.
            Assert.DoesNotContain("Error:", report);
        }
    }
}
