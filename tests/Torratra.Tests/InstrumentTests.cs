/*
 * Runs the instrument device classes against SimulatedSpectrometer instances, each registered on
 * its own COM name. The tests reach them through PInvokePort sessions opened on that name, or
 * through SpectrometerBridge. The simulator keeps a list of every command it received and exposes
 * its state, such as files, laser, steppers, interlock and installed firmware. Each test therefore
 * checks both the command sequence the code sends and the effect on the device. Port options
 * select the SHA-1 transfer check (UseSha1) or the older encoding (UseOldEncoding) for the device
 * family in the test. Chained asynchronous calls pass along the ERR returned by one call into the
 * next, and the assertions check the last one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Torratra.DataTypes;
using Torratra.DataTypes.DeviceFactoryInformation;
using Torratra.DataTypes.UserSettings;
using Torratra.Instruments.BridgeDevices;
using Torratra.Instruments.Connections;
using Torratra.Instruments.Devices;
using Torratra.Instruments.Firmware;
using Torratra.Instruments.Simulation;
using Xunit;

namespace Torratra.Tests
{
    /// <summary>
    /// The instrument jobs of 008, each through the device classes on a simulated spectrometer plugged into a COM port,
    /// reached by the program's own serial port (PInvokePort over kernel32, here the simulated ports).
    /// </summary>
    public class InstrumentTests
    {
        /// <summary>
        /// Builds a device class by name from the assembly that defines DeviceBase and passes the
        /// session to its constructor. A wrong name gives a null type, and CreateInstance then
        /// throws.
        /// </summary>
        private static T Create<T>(string deviceClass, IComPortSession session)
        {
            // Mqx, MqxHandheld, DualStepper and LineScan are internal to the product; the program makes them the same way
            var type = typeof(DeviceBase).Assembly.GetType("Torratra.Instruments.Devices." + deviceClass);
            return (T)Activator.CreateInstance(type, session);
        }

        /// <summary>
        /// Maps the index of the largest intensity to a wavenumber, assuming one point per
        /// wavenumber starting at firstWavenumber. For example, a maximum at index 801 with a first
        /// wavenumber of 200 gives 1001. An empty list throws from Max.
        /// </summary>
        private static int PeakWavenumber(IList<float> intensities, int firstWavenumber)
        {
            return firstWavenumber + intensities.IndexOf(intensities.Max());
        }

        /// <summary>
        /// Returns the lower-case hex SHA-1 of the data, the form the simulator's
        /// installed-firmware entries are compared in.
        /// </summary>
        private static string Sha1(byte[] data)
        {
            using (var sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// Fills count bytes from a Random seeded with seed, so the content is fixed by the seed
        /// rather than by chance.
        /// </summary>
        private static byte[] Bytes(int count, int seed)
        {
            var data = new byte[count];
            new Random(seed).NextBytes(data);
            return data;
        }

        [Fact]
        public void BridgeDiscoversABenchtopAndTakesASpectrum()
        {
            // The bridge is given a port caption; connecting extracts the COM name from the
            // parentheses, as the ComPort check below shows.
            var device = new SimulatedSpectrometer(SpectrometerKind.Benchtop, "COM21") { Sample = "Polystyrene" };
            var bridge = new SpectrometerBridge { ComPort = "Sierra IM-52 (COM21)" };

            Assert.True(bridge.ConnectToSpectrometer().Successful);

            // Discovery fills DeviceInformation from the device's replies: processor, model,
            // serial number, firmware, rasters, laser calibration and shutter.
            var info = bridge.DeviceInformation;
            Assert.Equal("COM21", bridge.ComPort);
            Assert.Equal(ProcessorType.Arm, info.ProcessorType);
            Assert.Equal("Sierra IM-52", info.Model);
            Assert.Equal("BT20-0231", info.SerialNumber);
            Assert.Equal("1.2.3", info.FirmwareVersions.MqxFoxCreekVersion);
            Assert.Equal(new[] { 60, 85 }, info.Rasters.Select(r => r.Power));
            Assert.All(info.Rasters, r => Assert.Equal(100, r.BoostPower));
            Assert.All(info.Rasters, r => Assert.Equal(250, r.BoostTime));
            var laser = info.Lasers.Single();
            Assert.Equal(785, laser.Wavelength);
            Assert.Equal(new[] { 100 }, laser.Dacs);
            Assert.Equal(25.0f, laser.Temp);
            Assert.Equal(200, laser.Calibration.FirstWavenumber);
            Assert.Equal(2800, laser.Calibration.WavenumberCount);
            Assert.Equal(5, info.Shutter.TotalPositions);
            // These two queries are among those the bridge sends while discovering the device.
            Assert.Contains("has processor", device.Commands);
            Assert.Contains("a5version", device.Commands);

            // Values set on the acquisition state are sent as commands when RunAcquisition runs,
            // here laserpwr 3 and int_time 0.5, and the simulator applies the integration time.
            var state = bridge.Communication.AcquisitionState;
            state.LaserPower.Value = 3;
            state.IntegrationTime.Value = 0.5f;
            state.Calibrated.Value = true;
            Assert.True(bridge.RunAcquisition(new Progress<float>(), CancellationToken.None, false, 1).Successful);

            Assert.Contains("laserpwr 3", device.Commands);
            Assert.Contains("int_time 0.5", device.Commands);
            Assert.Equal(0.5, device.IntegrationTime);
            var sample = bridge.CurrentSample;
            Assert.Equal(2800, sample.IntensitiesCount);
            // With a first wavenumber of 200 and 2800 points, the strongest band of the
            // polystyrene sample must land within two wavenumbers of 1001.
            Assert.InRange(PeakWavenumber(sample.Intensities, 200), 999, 1003);

            // a changed value set again before the next acquisition is still sent
            state.LaserPower.Value = 4;
            state.LaserPower.Value = 4;
            Assert.True(bridge.RunAcquisition(new Progress<float>(), CancellationToken.None, false, 1).Successful);
            Assert.Contains("laserpwr 4", device.Commands);

            // Disconnecting ends with software off and leaves the communication closed.
            bridge.DisconnectFromSpectrometer();
            Assert.Equal("software off", device.Commands.Last());
            Assert.False(bridge.Communication.IsConnected());
        }

        [Fact]
        public async Task LinuxDeviceTellsItsIdentityStateAndSmartTip()
        {
            // The smart tip memory is set in the simulator and read back through the spectrometer
            // controller below.
            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM22")
            {
                Tip = new SimulatedSpectrometer.SmartTipMemory
                {
                    PartNumber = "ST-100", SerialNumber = "T0042", LotNumber = "L7", Type = 2, ManufactureDate = "2024-01-10",
                    ExpirationDate = "2026-01-10", Revision = "B"
                }
            };
            // The port opens the simulator's COM name and is disposed at the end of the block.
            using (var port = new PInvokePort("COM22"))
            {
                var linux = new Linux(new UserSettings(), port) { IsNorthFork = true };

                // Each identity property holds the reply to one query, and the version replies
                // must parse as System.Version.
                Assert.Equal("NorthFork", linux.ModelName.Response);
                Assert.Equal(SpectrometerType.NorthFork, linux.ModelName.Response.GetSpectrometerType());
                Assert.Equal("NF21-0042", linux.DeviceSerialNumber.Response);
                Assert.Equal(new Version(5, 1, 2), new Version(linux.MqxVersion.Response));
                Assert.Equal(new Version(0, 78), new Version(linux.VcommVersion.Response));
                Assert.Equal("785", linux.HasWavelength.Response);
                Assert.Equal("02002800", linux.HasRange.Response);
                // DeviceModel returns a tuple whose second item is the model name.
                Assert.Equal("NorthFork", (await linux.DeviceModel(new ERR(), string.Empty)).Item2);
                Assert.Contains("LASER DAC: 100", linux.DeviceLaserPower.Response);
                Assert.Contains("MAGSW: SAFE", linux.DeviceInterlock.Response);
                Assert.True(linux.NorthFork.DeviceResponsive());

                // SpectrometerController reads the tip through the Linux device; the stored type
                // value comes back mapped through AsType.
                var tip = new Torratra.Instruments.Controller.SpectrometerController(linux).GetSmartTip();
                Assert.Equal("ST-100", tip.PartNumber);
                Assert.Equal("T0042", tip.SerialNumber);
                Assert.Equal("L7", tip.LotNumber);
                Assert.Equal(AttachmentTipTypes.Undefined.AsType(2), tip.Type);
                Assert.Equal("2026-01-10", tip.ExpirationDate);
                Assert.Equal("B", tip.Revision);

                // A command the simulator does not know gives CommandResponseFailed rather than an
                // empty success.
                var unknown = port.StandardTerminated("warp 9", port.QuickTimeout);
                Assert.True(unknown.Error.IsAnError);
                Assert.Equal(ErrorCodeEnum.CommandResponseFailed, unknown.Error.ErrorCode);
            }
        }

        [Fact]
        public async Task LinuxAcquisitionSendsWhatChangedAndDownloadsTheResultAgainAfterABadChecksum()
        {
            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM23") { Sample = "Polystyrene" };
            // With UseSha1 the downloads below use the downloadsha1 command and a SHA-1 check.
            using (var port = new PInvokePort("COM23") { UseSha1 = true })
            {
                var linux = new Linux(new UserSettings(), port) { IsNorthFork = true };
                // Taken from the device's own version reply before acquiring.
                linux.MqxFoxCreekFirmwareVersion = new Version(linux.MqxVersion.Response);

                // The arguments map, as the commands below show, to laser power 3, three switches
                // sent as referencing, cal and baselining on, a fourth switch that leaves
                // automatic integration time off, 2 averages, method 0 and an integration time of
                // 0.5.
                var err = await linux.InitiateAcquisition(new ERR(), 3, "On", true, true, true, false, 2, 0, 0.5, 5, false);
                Assert.False(err.IsAnError);
                // Earlier identity queries are skipped by starting at method 0. The remaining
                // commands must come in exactly this order, with the spacing the device class
                // writes.
                var sent = device.Commands;
                Assert.Equal(new[] { "method 0", "laserpwr 3", "referencing on", "cal on", "baselining on", "int_time auto  off", "int_time  0.5", "averages  2" },
                    sent.Skip(sent.IndexOf("method 0")));

                err = await linux.StartAcquisition(new ERR(), false);
                Assert.False(err.IsAnError);
                Assert.Contains("status ready", device.Commands);
                // The spectrum to download is written under the .recent folder.
                Assert.StartsWith("/torratra/userspectra/.recent/", linux.SpectraDownloadFilePath);
                Assert.False((await linux.DownloadSpectrum(new ERR())).IsAnError);

                var first = linux.LastDownloadedSpectraList.Single();
                Assert.Equal(0.5, first.IntTime);
                Assert.Equal(2, first.Averages);
                Assert.Equal(3, first.LaserPwrLevel);
                Assert.True(first.Calibrated && first.Baselined && first.Referencing);
                Assert.Equal("NF21-0042", first.SerialNum);
                Assert.Equal(200, first.FirstWavenumber);
                Assert.Equal(2800, first.Intensities.Count);
                Assert.Equal(2800, first.RefIntensities.Count);
                Assert.InRange(PeakWavenumber(first.Intensities, first.FirstWavenumber), 999, 1003);

                // only the integration time changed
                var before = device.Commands.Count;
                // The device class remembers what it last sent, so this second call sends only
                // int_time 1, with 1.0 written as 1.
                err = await linux.InitiateAcquisition(new ERR(), 3, "On", true, true, true, false, 2, 0, 1.0, 5, false);
                Assert.False(err.IsAnError);
                Assert.Equal(new[] { "int_time  1" }, device.Commands.Skip(before));

                err = await linux.StartAcquisition(new ERR(), false);
                var path = linux.SpectraDownloadFilePath;
                // Corrupting the next download makes the SHA-1 check fail once. So downloadsha1
                // for the same path appears twice, and the second copy is the one used.
                device.CorruptNextDownload();
                Assert.False((await linux.DownloadSpectrum(err)).IsAnError);
                Assert.Equal(2, device.Commands.Count(c => c == "downloadsha1 " + path));
                var second = linux.LastDownloadedSpectraList.Single();
                Assert.Equal(1.0, second.IntTime);
                // Doubling the integration time from 0.5 to 1.0 must roughly double the peak,
                // giving a ratio between 1.8 and 2.2.
                Assert.InRange(second.Intensities.Max() / first.Intensities.Max(), 1.8, 2.2);

                // With the interlock open, starting an acquisition fails with InterlockUnSafe.
                device.InterlockClosed = false;
                err = await linux.StartAcquisition(new ERR(), false);
                Assert.Equal(ErrorCodeEnum.InterlockUnSafe, err.ErrorCode);
            }
        }

        [Fact]
        public async Task MqxDevicesReadBinarySpectraAndTheHandheldMatchesOnTheDevice()
        {
            var benchtop = new SimulatedSpectrometer(SpectrometerKind.FoxCreek, "COM24") { Sample = "Polystyrene" };
            using (var port = new PInvokePort("COM24") { UseOldEncoding = true })
            {
                // Built through Create on the same port. Its firmware version is set from the
                // device's reply before acquiring, as on the Linux devices.
                var mqx = Create<IAcquisition>("Mqx", port);
                ((IOs)mqx).MqxFoxCreekFirmwareVersion = new Version(((DeviceBase)mqx).MqxVersion.Response);
                mqx.FirstWavenumber = 200;

                // The commands checked below show this family's older syntax: int_time set 1,
                // shutter 3, and read reference because referencing is on.
                var err = await mqx.InitiateAcquisition(new ERR(), 3, "On", true, true, false, false, 1, 0, 1.0, 5, false);
                err = await mqx.StartAcquisition(err, false);
                err = await ((IOs)mqx).DownloadSpectrum(err);
                Assert.False(err.IsAnError);
                Assert.Contains("int_time set 1", benchtop.Commands);
                Assert.Contains("shutter 3", benchtop.Commands);
                Assert.Contains("read reference", benchtop.Commands);

                var item = ((IOs)mqx).LastDownloadedSpectraList.Single();
                Assert.True(item.Referencing && item.Calibrated);
                Assert.Equal("2.40", item.FirmwareVersion);
                // The firmware version and last calibration time come from the spectrum the device
                // returns, not from the test.
                Assert.Equal(new DateTime(2024, 3, 14, 9, 26, 53), item.LastCalDateTime);
                Assert.Equal(2800, item.Intensities.Count);
                Assert.InRange(PeakWavenumber(item.Intensities, item.FirstWavenumber), 999, 1003);
                // the reference (dark) was taken off: what is left away from the bands is the fluorescence
                Assert.InRange(item.Intensities[2100], 1000, 2500);
                Assert.InRange(item.RefIntensities[2100], 400, 600);

                // The fourth switch turns on automatic integration time. The device then picks a
                // time between 0.5 and 5 other than the 1.0 passed, and the test expects the peak
                // to fall between 35000 and 55000.
                err = await mqx.InitiateAcquisition(new ERR(), 3, "On", false, true, false, true, 1, 0, 1.0, 5, false);
                err = await mqx.StartAcquisition(err, false);
                err = await ((IOs)mqx).DownloadSpectrum(err);
                var auto = ((IOs)mqx).LastDownloadedSpectraList.Single();
                Assert.True(auto.AutoInt);
                Assert.InRange(auto.IntTime, 0.5, 5);
                Assert.NotEqual(1.0, auto.IntTime);
                Assert.InRange(auto.Intensities.Max(), 35000, 55000);
            }

            var handheld = new SimulatedSpectrometer(SpectrometerKind.Handheld, "COM25") { Sample = "Acetaminophen" };
            using (var port = new PInvokePort("COM25") { UseOldEncoding = true })
            {
                var mqx = Create<IAcquisition>("MqxHandheld", port);
                ((IOs)mqx).MqxFoxCreekFirmwareVersion = new Version(((DeviceBase)mqx).MqxVersion.Response);
                mqx.FirstWavenumber = 200;

                // The simulator's state shows the settings took effect: laser level 2, with the
                // laser, referencing and baselining on.
                var err = await mqx.InitiateAcquisition(new ERR(), 2, "Off", true, true, true, false, 1, 0, 0.5, 5, false);
                Assert.Equal(2, handheld.LaserLevel);
                Assert.True(handheld.LaserOn && handheld.Referencing && handheld.Baselining);
                // Starting with matching true makes the device run read clean, lib count, lib
                // match and read match, in exactly that order after the spectrum.
                err = await mqx.StartAcquisition(err, true);
                err = await ((IOs)mqx).DownloadSpectrum(err);
                Assert.False(err.IsAnError);
                Assert.Equal(new[] { "read clean", "lib count", "lib match", "read match" }, handheld.Commands.Skip(handheld.Commands.IndexOf("read clean")));

                var item = ((IOs)mqx).LastDownloadedSpectraList.Single();
                Assert.Equal("Acetaminophen", item.Comment);
                Assert.InRange(PeakWavenumber(item.Intensities, 200), 855, 859);
                // The single correlation points back to its spectrum through Parent and carries
                // its own 2800-point spectrum with the same peak near 857.
                var match = item.Correlations.Single();
                Assert.Same(item, match.Parent);
                Assert.Equal("Acetaminophen", match.Comment);
                Assert.Equal(2800, match.Intensities.Count);
                Assert.InRange(PeakWavenumber(match.Intensities, 200), 855, 859);

                // the method must be 0 on a handheld
                err = await mqx.InitiateAcquisition(new ERR(), 2, "Off", true, true, true, false, 1, 1, 0.5, 5, false);
                // A non-zero method is refused before anything is acquired.
                Assert.Equal(ErrorCodeEnum.OPERATION_NOT_CONFIGURED, err.ErrorCode);
            }
        }

        [Fact]
        public async Task SteppersLineScanAndProfilerAnswerAndTheirRepliesAreParsed()
        {
            var nir = new SimulatedSpectrometer(SpectrometerKind.FoxCreek, "COM26");
            using (var port = new PInvokePort("COM26") { UseOldEncoding = true })
            {
                // The dual stepper replies are text, and the test looks for the position and
                // stepper lines in them.
                var dual = Create<IDualStepperAcquisition>("DualStepper", port);
                Assert.Contains("Position: 120", dual.StepStepper(0, 120));
                Assert.Contains("STEPPER 1", dual.QueryStepper(1));
                // RasterOn starts every simulated stepper, and RasterOff stops them all with the
                // single command stepper duo off.
                dual.RasterOn();
                Assert.True(nir.Steppers.All(s => s.Running));
                dual.RasterOff();
                Assert.Equal("stepper duo off", nir.Commands.Last());
                Assert.True(nir.Steppers.All(s => !s.Running));
                Assert.Contains("Position: 0", dual.HomeStepper(0));

                // LineScan reuses the same port. After a 250 step, direction 1 and run,
                // StepperInfo must parse the reply into the derived raster type, position 250, the
                // running state, counterclockwise direction and a home offset of 12.
                var line = Create<ILineScanStepper>("LineScan", port);
                Assert.False((await line.StepperStep(0, 250)).IsAnError);
                Assert.False(line.StepperDirection(0, 1).IsAnError);
                Assert.False(line.StepperRun(0, true).IsAnError);
                var raster = line.StepperInfo();
                Assert.Equal(RasterType.Derived, raster.Type);
                Assert.Equal(250, raster.Position);
                Assert.Equal("State: RUNNING", raster.StepperState);
                Assert.Equal(AngularDirection.CounterClockWise, raster.Direction);
                Assert.Equal(12, raster.HomeOffset);
                // Homing brings the position back to 0.
                Assert.False((await line.StepperHome(0)).IsAnError);
                Assert.Equal(0, line.StepperInfo().Position);
            }

            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM27") { Sample = "Cyclohexane" };
            using (var port = new PInvokePort("COM27") { UseSha1 = true })
            {
                // Profiler takes its own settings object. The gimbal offset is held only in a
                // private field, which the test reads by reflection under that exact name.
                var profiler = new Profiler(new UserSettings(), new ProfilerSettings(), port);
                var err = await profiler.ProfilerGimbalOffsetSet(new ERR(), 700);
                // InitiateExperiment sets the device method and profiler level to 3 and the
                // threshold to 0.92.
                err = await profiler.InitiateExperiment(err, 3, 0.92, true);
                Assert.False(err.IsAnError);
                Assert.Equal(700, typeof(Profiler).GetField("_profilerGimbalOffset", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(profiler));
                Assert.Equal(3, device.Method);
                Assert.Equal(3, device.Profiler.Level);
                Assert.Equal(0.92, device.Profiler.Threshold);

                // The simulator receives integration time 0.25, gimbal 500 and 4 averages;
                // ProfilerOn then turns on the profiler, its laser and referencing.
                err = await profiler.InitiateProfilerSettings(err, 0.25, true, 500, true, 4);
                err = await profiler.ProfilerOn(err);
                Assert.False(err.IsAnError);
                Assert.Equal(4, device.Averages);
                Assert.Equal(500, device.Profiler.Gimbal);
                Assert.Equal(0.25, device.Profiler.IntegrationTime);
                Assert.True(device.Profiler.On && device.Profiler.LaserOn && device.Profiler.Referencing);

                // a spectrum taken under the experiment, sent back to be correlated with the libraries on the device
                err = await profiler.InitiateAcquisition(err, 3, "On", true, true, true, false, 4, 3, 0.25, 5, false);
                // Acquired with method 3, the experiment set above, and 4 averages at 0.25, so the
                // downloaded spectrum keeps the profiler's integration time.
                err = await profiler.StartAcquisition(err, false);
                err = await profiler.DownloadSpectrum(err);
                var spectrum = profiler.LastDownloadedSpectraList.Single();
                Assert.Equal(0.25, spectrum.IntTime);
                // The spectrum is uploaded as fileToCorrelate.json. CorrelateAndDownload returns
                // it with its correlations, and the first one must be the Reference library's
                // Cyclohexane entry.
                profiler.UploadSpectrumItemToCorrelate(spectrum);
                Assert.True(device.Files.ContainsKey("/torratra/userspectra/fileToCorrelate.json"));

                var correlated = await profiler.CorrelateAndDownload();
                var best = correlated.Correlations.First();
                Assert.Equal("Cyclohexane", best.Name);
                Assert.Equal("Reference", best.SourceLibrary);
                Assert.InRange(best.MatchScore, 0.9f, 1f);

                // Terminating turns off the profiler laser and the raster.
                err = await profiler.TerminateAcquisition(err);
                Assert.False(err.IsAnError);
                Assert.False(device.Profiler.LaserOn);
                Assert.False(device.RasterOn);
            }
        }

        [Fact]
        public async Task DeviceLibrariesAreListedEnabledAndFilledAndALicensedLibraryIsRefused()
        {
            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM28") { Sample = "Ethanol" };
            using (var port = new PInvokePort("COM28") { UseSha1 = true })
            {
                var linux = new Linux(new UserSettings(), port) { IsNorthFork = true };
                // The simulator starts with one enabled library, Reference, and none disabled.
                Assert.False((await linux.ListUserLibraries(new ERR())).IsAnError);
                Assert.Equal(new[] { "Reference" }, linux.EnabledLibraryList);
                Assert.Empty(linux.DisabledLibraryList);

                // a user spectrum, as the program keeps it, into a new library
                var err = await linux.InitiateAcquisition(new ERR(), 3, "Off", true, true, true, false, 1, 0, 1.0, 5, false);
                err = await linux.StartAcquisition(err, false);
                err = await linux.DownloadSpectrum(err);
                var measured = linux.LastDownloadedSpectraList.Single();
                measured.Name = "Ethanol 70%";
                // The measured spectrum is serialized by Json.NET as a one-element array and
                // uploaded as the content of a new Solvents library.
                var json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new[] { measured }));
                Assert.False((await linux.UploadUserLibrarySpectra(new ERR(), json, "Solvents", measured.Name)).IsAnError);
                // The device stores the bytes unchanged under enabled/Solvents with a file-safe
                // name: in Ethanol 70% the space and the % each become an underscore, giving
                // Ethanol_70_.json.
                Assert.Equal(json, device.Files["/torratra/userspectra/enabled/Solvents/Ethanol_70_.json"]);

                // Listing enabled/Solvents returns only the file just uploaded.
                Assert.False((await linux.ListUserLibraryContents(new ERR(), "enabled/Solvents")).IsAnError);
                Assert.Equal(new[] { "Ethanol_70_.json" }, linux.CurrentUserLibraryContents);

                // Disabling Reference moves it to the disabled list, while Solvents stays enabled.
                Assert.False((await linux.EnableDisableUserLibrary(new ERR(), EnableDisable.Disable, "Reference")).IsAnError);
                await linux.ListUserLibraries(new ERR());
                Assert.Equal(new[] { "Solvents" }, linux.EnabledLibraryList);
                Assert.Equal(new[] { "Reference" }, linux.DisabledLibraryList);

                // matching uses the enabled libraries only
                err = await linux.StartAcquisition(new ERR(), true);
                // The match command is sent with two spaces, and the only candidate is the
                // uploaded Ethanol 70% spectrum, scored above 0.9.
                Assert.Contains("start  match", device.Commands);
                err = await linux.DownloadSpectrum(err);
                var match = linux.LastDownloadedSpectraList.Single().Correlations.Single();
                Assert.Equal("Ethanol 70%", match.Name);
                Assert.InRange(match.MatchScore, 0.9f, 1f);

                // the licensed library is not there to enable: the code tries once more and goes on
                err = await linux.EnableDisableStjLibrary(new ERR(), EnableDisable.Enable, "Illicit");
                Assert.False(err.IsAnError);
                // The enable command for the missing library is sent exactly twice, and the call
                // still returns no error.
                Assert.Equal(2, device.Commands.Count(c => c == "lib enable stj Illicit"));

                // an access file the device refuses: the code finds no earlier one to restore and deletes it. (The
                // async UploadAccessFile, which may show a WPF dialog, does not even compile under Mono, which has no
                // PresentationFramework; this overload makes the same exchange without a dialog.)
                var access = new byte[] { 0x01, 0xA0, 0x10, 0x20, 0x30 };
                err = linux.UploadAccessFile(access);
                Assert.False(err.IsAnError);
                // Commands before the last generate_crypt belong to earlier steps, so only the
                // tail from there on is compared.
                var tail = device.Commands.Skip(device.Commands.LastIndexOf("generate_crypt")).ToList();
                Assert.Equal(new[] { "generate_crypt", "restore /torratra/stjapan/access_file.acc", "del /torratra/stjapan/access_file.acc" }, tail);
                Assert.False(device.Files.ContainsKey("/torratra/stjapan/access_file.acc"));
                // With the access file deleted, the list of licensed libraries is empty.
                Assert.False((await linux.ListStjLibraries(new ERR())).IsAnError);
                Assert.Empty(linux.EnabledLibraryList);
            }
        }

        [Fact]
        public void FilesMoveInPacketsAndWholeWithTheirChecks()
        {
            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM29");
            // 1700 bytes in 256-byte packets make 7 packets, six full ones and one of 164 bytes.
            var data = Bytes(1700, 29);
            using (var port = new PInvokePort("COM29") { UseSha1 = true })
            {
                var northFork = new NorthFork(port);

                // The simulator asks for the next packet again once. The upload must still store
                // the exact bytes, with one resend counted.
                device.ResendNextPacket();
                Assert.False(northFork.UploadFilePacket(data, "/torratra/userspectra/blob.bin", 256).IsAnError);
                Assert.Equal(data, device.Files["/torratra/userspectra/blob.bin"]);
                Assert.Equal(1, device.Resends);

                var progress = new List<Tuple<int, int, int>>();
                // Item2 runs 0, 0, 256 over the first three events because the first packet is
                // reported again after the resend; Item3 is always the total of 1700.
                port.PacketTransferStatus.Event += (s, e) => progress.Add(e.Data);
                device.ResendNextPacket();
                var download = northFork.DownloadFilePacket("/torratra/userspectra/blob.bin", 256);
                Assert.False(download.Error.IsAnError);
                Assert.Equal(data, download.Data);
                Assert.Equal(2, device.Resends);
                // seven packets of 256 bytes, the first one twice
                Assert.Equal(8, progress.Count);
                Assert.Equal(new[] { 0, 0, 256 }, progress.Take(3).Select(p => p.Item2));
                Assert.All(progress, p => Assert.Equal(1700, p.Item3));

                // the acquisitions not yet synced, as a gzipped tar
                device.AddFile("/torratra/userspectra/.recent/a.json", Encoding.UTF8.GetBytes("[{\"Name\":\"a\"}]"));
                // SyncTar returns the unsynced files as a gzipped tar. After decompression the tar
                // text holds both the file names and their JSON.
                device.AddFile("/torratra/userspectra/.recent/b.json", Encoding.UTF8.GetBytes("[{\"Name\":\"b\"}]"));
                var tar = northFork.SyncTar(SyncCommandType.Spectra, 500);
                Assert.False(tar.Error.IsAnError);
                using (var gzip = new GZipStream(new MemoryStream(tar.Data), CompressionMode.Decompress))
                using (var text = new StreamReader(gzip, Encoding.ASCII))
                {
                    var content = text.ReadToEnd();
                    Assert.Contains("a.json", content);
                    Assert.Contains("[{\"Name\":\"b\"}]", content);
                }

                // Flushing removes the synced files from .recent.
                Assert.False(northFork.SyncFlush(true).IsAnError);
                Assert.DoesNotContain("/torratra/userspectra/.recent/a.json", device.Files.Keys);
            }

            // whole files, checked by their 4-byte sum when SHA-1 is off
            using (var port = new PInvokePort("COM29") { UseSha1 = false })
            {
                // Without IsNorthFork and with SHA-1 off, Linux fetches whole files with the plain
                // download command.
                var linux = new Linux(new UserSettings(), port);
                var file = linux.DownloadFile("/torratra/userspectra/blob.bin", 0);
                Assert.Equal(data, file.Data);
                Assert.Equal("download /torratra/userspectra/blob.bin", device.Commands.Last(c => c.StartsWith("download")));

                // The corrupted download fails its check and is fetched again, so counting the
                // first download above the command appears 3 times.
                device.CorruptNextDownload();
                Assert.Equal(data, linux.DownloadFile("/torratra/userspectra/blob.bin", 0).Data);
                Assert.Equal(3, device.Commands.Count(c => c == "download /torratra/userspectra/blob.bin"));

                // A missing file is reported as FileNotFoundOnDevice.
                Assert.True(linux.DownloadFile("/torratra/userspectra/none.bin", 0).Error.ErrorCode == ErrorCodeEnum.FileNotFoundOnDevice);
            }
        }

        [Fact]
        public async Task FirmwareIsFoundOldThenUploadedAndInstalledByAReboot()
        {
            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM30");
            using (var port = new PInvokePort("COM30") { UseSha1 = true })
            {
                var linux = new Linux(new UserSettings(), port) { IsNorthFork = true };
                // From the device's reported MQX and VCOMM versions, the manager returns an error,
                // whether to update, and the names of the embedded firmware resources to use; here
                // an update is due.
                var decision = FirmwareUpdateManager.FirmwareVersionManager(new ERR(), new Version(linux.MqxVersion.Response), linux, 1,
                    new Version(linux.VcommVersion.Response));
                Assert.False(decision.Item1.IsAnError);
                Assert.True(decision.Item2);
                Assert.Equal("Torratra.Instruments.Firmware.MQX_Vybrid.TorraTra_Vybrid.bin", decision.Item3);
                Assert.Equal("Torratra.Instruments.Firmware.Linux.VCOMM_ProcessorCPP", decision.Item4);

                var northFork = Bytes(9000, 1);
                var foxCreek = Bytes(12000, 2);
                var wagonHound = Bytes(3000, 3);
                // Three firmware files are uploaded in transfer mode and installed by one reboot.
                // The simulator records each one under an install name, and for the NorthFork and
                // foxcreek files that name drops the version. No file is left under the depot
                // folder afterwards.
                var files = new List<Tuple<string, byte[]>>
                {
                    Tuple.Create("NorthFork_0.80.bin", northFork), Tuple.Create("foxcreek_5.2.bin", foxCreek), Tuple.Create("WagonHound.tar.gz", wagonHound)
                };
                Assert.False((await linux.UpdateLinuxMqxFirmware(new ERR(), files)).IsAnError);
                Assert.Contains("software transfer on", device.Commands);
                Assert.Equal("reboot", device.Commands.Last());
                Assert.Equal(1, device.BootCount);
                Assert.Equal(Sha1(northFork), device.InstalledFirmware["NorthFork"]);
                Assert.Equal(Sha1(foxCreek), device.InstalledFirmware["foxcreek.bin"]);
                Assert.Equal(Sha1(wagonHound), device.InstalledFirmware["WagonHound.tar.gz"]);
                Assert.DoesNotContain(device.Files.Keys, f => f.StartsWith("/torratra/depot/"));

                // a package and its script, run by the device
                var package = Bytes(5000, 4);
                // A package and a script naming it are uploaded. FirmwareUpdate then runs the
                // script, which installs the package, and the boot count rises to 2.
                var err = await linux.UploadLinuxPackage(new ERR(), package, "vcomm_0.81.pkg");
                err = await linux.UploadLinuxPackage(err, Encoding.ASCII.GetBytes("install vcomm_0.81.pkg\n"), "update.sh");
                err = await linux.FirmwareUpdate(err, "update.sh");
                Assert.False(err.IsAnError);
                Assert.Equal(2, device.BootCount);
                Assert.Equal(Sha1(package), device.InstalledFirmware["vcomm_0.81.pkg"]);
            }
        }

        [Fact]
        public void BarcodeIsReadFromTheCodeInFrontOfTheReader()
        {
            var device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM31") { Barcode = "LOT-2024-0117" };
            using (var port = new PInvokePort("COM31"))
            {
                var linux = new Linux(new UserSettings(), port) { IsNorthFork = true };

                // Both the NorthFork scan and the Linux ReadBarcode return the code the simulator
                // holds.
                Assert.Equal("LOT-2024-0117", linux.NorthFork.ScanBarcode().Response);
                Assert.Equal("LOT-2024-0117", linux.ReadBarcode().Response);

                // With no code in front of the reader, the reply is empty and not an error.
                device.Barcode = null;
                var none = linux.NorthFork.ScanBarcode();
                Assert.False(none.Error.IsAnError);
                Assert.Equal(string.Empty, none.Response);
            }
        }

        [Fact]
        public void ComPortNamesAreTakenFromTheDeviceCaptions()
        {
            // The list itself comes from WMI (Win32_SerialPort), which Mono does not implement: only its parsing runs here.
            Assert.Equal("COM7", VComSelector.ParseComString("Mira M-2 (COM7)"));
            // When two names are in parentheses the last one is taken, and null gives an empty
            // string.
            Assert.Equal("COM12", VComSelector.ParseComString("Gadget Serial (COM3) (COM12)"));
            Assert.Equal(string.Empty, VComSelector.ParseComString(null));
        }
    }
}
