// Stands in for the instrument (not to be had here): a Raman spectrometer plugged into a COM port, as a byte-level
// device. It reads the bytes the program writes, parses them into the commands of the device protocol (the command
// catalogue of 004 CommonDataDictionaries, as 008's device classes use them), keeps its own state (settings, files,
// libraries, steppers, profiler, firmware) and computes every answer from it. It grants no licence: generate_crypt
// always refuses. A test may make it corrupt the next file it sends or ask for one packet again.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Torratra.Instruments.Simulation
{
    /// <summary>
    /// The kinds of instrument, which answer the identity queries and some commands in their own ways.
    /// </summary>
    public enum SpectrometerKind
    {
        /// <summary>The current generation: Linux (VCOMM/NorthFork) with an MQX co-processor; result files in JSON.</summary>
        NorthFork,

        /// <summary>An MQX benchtop ("FoxCreek" firmware): binary reads, steppers.</summary>
        FoxCreek,

        /// <summary>An MQX handheld: binary reads, library matching on the device.</summary>
        Handheld,

        /// <summary>A benchtop behind the bridge: its read comes as the text of the reply.</summary>
        Benchtop
    }

    /// <summary>
    /// A simulated Raman spectrometer on a COM port.
    /// </summary>
    public partial class SimulatedSpectrometer
    {
        private const string Prompt = "\r\n\r\n>";
        private const byte Ack = 6;
        private const char Nak = (char)21;
        private const int MaxPacket = 500;
        private const string UserSpectra = "/torratra/userspectra/";
        private const string Recent = UserSpectra + ".recent/";
        private const string Depot = "/torratra/depot/";
        private const string Fat32 = "/media/mmcblk0p1/";
        private const string DeviceLog = "/torratra/logs/NorthFork.log";

        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        private readonly object _lock = new object();
        private readonly List<byte> _output = new List<byte>();
        private readonly List<byte> _line = new List<byte>();
        private readonly List<string> _commands = new List<string>();
        private readonly SortedDictionary<string, byte[]> _files = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
        private readonly Dictionary<string, byte[]> _previous = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, string> _installed = new Dictionary<string, string>();
        private readonly int[] _factoryLevels = { 100, 130, 160, 190, 220 };
        private bool _hostReady;
        private Download _download;
        private Upload _upload;
        private PacketDownload _packets;
        private bool _corruptNextDownload;
        private bool _resendNextPacket;
        private Acquisition _last;
        private Tuple<string, double[]> _lastMatch;
        private List<string> _lastTar = new List<string>();
        private double[] _yCalRatios = { 1, 1, 1, 1, 1 };
        private double[] _yCalGolden = { 1, 1, 1, 1, 1 };
        private double _chiSquare = 0.0123;

        /// <summary>
        /// A new device of that kind, plugged into the port of that name.
        /// </summary>
        public SimulatedSpectrometer(SpectrometerKind kind, string portName, string serialNumber = null)
        {
            Kind = kind;
            PortName = portName;
            switch (kind)
            {
                case SpectrometerKind.NorthFork:
                    Model = "NorthFork";
                    SerialNumber = "NF21-0042";
                    Firmware = "5.1.2";
                    A5Version = "0.78";
                    break;
                case SpectrometerKind.FoxCreek:
                    Model = "Morpheus Raman";
                    SerialNumber = "FC19-0117";
                    Firmware = "2.40";
                    break;
                case SpectrometerKind.Handheld:
                    Model = "Mira M-1";
                    SerialNumber = "HH18-0530";
                    Firmware = "2.30";
                    break;
                default:
                    Model = "Sierra IM-52";
                    SerialNumber = "BT20-0231";
                    Firmware = "1.2.3";
                    break;
            }

            SerialNumber = serialNumber ?? SerialNumber;
            _random = new Random(SerialNumber.GetHashCode());
            LaserLevels = (int[])_factoryLevels.Clone();
            InterlockClosed = true;
            MatchThreshold = 0.8;
            LastCalibration = new DateTime(2024, 3, 14, 9, 26, 53);
            Steppers = new[] { new Stepper(), new Stepper() };
            PowerUp();
            WriteReferenceLibrary();
            SimulatedComPorts.Plug(portName, this);
        }

        #region State

        public SpectrometerKind Kind { get; }

        public string PortName { get; }

        public string Model { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>The MQX (FoxCreek) firmware version.</summary>
        public string Firmware { get; set; }

        /// <summary>The VCOMM/NorthFork version of the Linux side; null on a device without one.</summary>
        public string A5Version { get; set; }

        public string KernelVersion { get; set; } = "4.14.98";

        public string WagonHoundVersion { get; set; } = "1.4.0";

        public int Wavelength { get; set; } = 785;

        public int[] LaserLevels { get; private set; }

        public int LaserClass { get; set; } = 3;

        /// <summary>The temperature the laser diode is held at (C).</summary>
        public double LaserSetPoint { get; private set; } = 25.0;

        public bool InterlockClosed { get; set; }

        /// <summary>The code in front of the barcode reader; null when there is none.</summary>
        public string Barcode { get; set; }

        /// <summary>The one-wire memory of the smart tip on the device; null when no tip is on.</summary>
        public SmartTipMemory Tip { get; set; }

        public double MatchThreshold { get; set; }

        public DateTime LastCalibration { get; set; }

        public int BootCount { get; private set; }

        /// <summary>The packets of transfers that were asked for, or sent, again.</summary>
        public int Resends { get; private set; }

        public bool SoftwareOn { get; private set; }

        public bool TransferOn { get; private set; }

        public int Method { get; private set; }

        public int LaserLevel { get; private set; }

        public bool LaserOn { get; private set; }

        public bool ShutterOpen { get; private set; }

        public bool Polarize { get; private set; }

        public bool RasterOn { get; private set; }

        public bool Referencing { get; private set; }

        public bool Calibrated { get; private set; }

        public bool Baselining { get; private set; }

        public bool AutoIntegration { get; private set; }

        public double IntegrationTime { get; private set; }

        public double SavedIntegrationTime { get; private set; } = 1.0;

        public double MaxAutoIntegrationTime { get; private set; }

        public int Averages { get; private set; }

        public bool DrsOn { get; private set; }

        public bool DrsSolid { get; private set; }

        public int DrsSamples { get; private set; } = 5;

        public double DrsIntegrationTime { get; private set; } = 0.2;

        public double DrsThreshold { get; private set; } = 0.5;

        public Stepper[] Steppers { get; }

        public bool StepperDuo { get; private set; }

        public ProfilerState Profiler { get; private set; }

        public int CalTimerHours { get; private set; }

        public bool YAxisCalibration { get; private set; }

        /// <summary>The commands the device received, in order.</summary>
        public List<string> Commands
        {
            get { lock (_lock) return _commands.ToList(); }
        }

        /// <summary>The files on the device.</summary>
        public IDictionary<string, byte[]> Files
        {
            get { lock (_lock) return new Dictionary<string, byte[]>(_files); }
        }

        /// <summary>The firmware the device runs, by part: the SHA-1 of the image installed last.</summary>
        public IDictionary<string, string> InstalledFirmware
        {
            get { lock (_lock) return new Dictionary<string, string>(_installed); }
        }

        /// <summary>
        /// Put a file on the device, as its factory or a previous session left it.
        /// </summary>
        public void AddFile(string path, byte[] data)
        {
            lock (_lock) PutFile(path, data);
        }

        /// <summary>
        /// The next file the device sends goes out with one byte changed after its check was computed.
        /// </summary>
        public void CorruptNextDownload()
        {
            lock (_lock) _corruptNextDownload = true;
        }

        /// <summary>
        /// In the next packet transfer one packet is asked for again: a download packet goes out spoilt once, an upload
        /// packet is answered with a resend once.
        /// </summary>
        public void ResendNextPacket()
        {
            lock (_lock) _resendNextPacket = true;
        }

        private bool IsLinux
        {
            get { return Kind == SpectrometerKind.NorthFork; }
        }

        private bool IsMqx
        {
            get { return Kind == SpectrometerKind.FoxCreek || Kind == SpectrometerKind.Handheld; }
        }

        private int EffectiveLevel
        {
            get { return ShutterOpen && (LaserOn || Kind == SpectrometerKind.NorthFork || Kind == SpectrometerKind.Benchtop) ? LaserLevel : 0; }
        }

        private double LaserMilliwatts(int level)
        {
            return level > 0 && level <= LaserLevels.Length ? LaserLevels[level - 1] * 1.5 : 0;
        }

        private void PowerUp()
        {
            SoftwareOn = false;
            TransferOn = false;
            Method = 0;
            LaserLevel = 1;
            LaserOn = false;
            ShutterOpen = Kind != SpectrometerKind.FoxCreek;
            Polarize = false;
            RasterOn = false;
            Referencing = false;
            Calibrated = true;
            Baselining = false;
            AutoIntegration = false;
            IntegrationTime = SavedIntegrationTime;
            MaxAutoIntegrationTime = 10;
            Averages = 1;
            DrsOn = false;
            StepperDuo = false;
            foreach (var stepper in Steppers)
            {
                stepper.Running = false;
            }

            Profiler = new ProfilerState();
            _download = null;
            _upload = null;
            _packets = null;
        }

        #endregion State

        #region The port

        /// <summary>
        /// The program holds DTR on (it is there to read), or it let go of it or of the port.
        /// </summary>
        internal void Connected(bool hostReady)
        {
            lock (_lock)
            {
                _hostReady = hostReady;
                if (!hostReady)
                {
                    _line.Clear();
                    _output.Clear();
                    _download = null;
                    _upload = null;
                    _packets = null;
                }
            }
        }

        /// <summary>
        /// Bytes from the program.
        /// </summary>
        internal void Receive(byte[] data)
        {
            lock (_lock)
            {
                foreach (var b in data)
                {
                    if (_upload != null)
                    {
                        _upload.Add(b);
                    }
                    else if (_packets != null && (b == 'y' || b == 'r' || b == 'n'))
                    {
                        _packets.Answer((char)b);
                    }
                    else if (b == Ack && _download != null)
                    {
                        SendDownload();
                    }
                    else if (b == '\r')
                    {
                        var line = Encoding.UTF8.GetString(_line.ToArray());
                        _line.Clear();
                        _download = null;
                        _packets = null;
                        Execute(line);
                    }
                    else if (b != '\n')
                    {
                        _line.Add(b);
                    }
                }
            }
        }

        /// <summary>
        /// Bytes for the program: as many as it asks for of those the device has sent, waiting a while when there are none.
        /// </summary>
        internal byte[] Send(int count, TimeSpan wait)
        {
            lock (_lock)
            {
                if (_output.Count == 0 && wait > TimeSpan.Zero)
                {
                    Monitor.Wait(_lock, wait);
                }

                var n = Math.Min(count, _output.Count);
                var bytes = _output.GetRange(0, n).ToArray();
                _output.RemoveRange(0, n);
                return bytes;
            }
        }

        private void Write(byte[] bytes)
        {
            if (_hostReady)
            {
                _output.AddRange(bytes);
                Monitor.PulseAll(_lock);
            }
        }

        private void Reply(string payload)
        {
            Write(Latin1.GetBytes("\r\n" + payload + Prompt));
        }

        private void Refuse(string message)
        {
            Reply(Nak + message);
        }

        /// <summary>
        /// A spectrum as big-endian 16-bit counts: after the line break like any reply on the bridge benchtop, bare
        /// before the prompt on an MQX device.
        /// </summary>
        private void ReplyCounts(double[] values)
        {
            var bytes = new List<byte>();
            if (!IsMqx)
            {
                bytes.AddRange(Latin1.GetBytes("\r\n"));
            }

            foreach (var v in values)
            {
                var counts = (ushort)Math.Max(0, Math.Min(FullScale, Math.Round(v)));
                bytes.Add((byte)(counts >> 8));
                bytes.Add((byte)(counts & 0xFF));
            }

            bytes.AddRange(Latin1.GetBytes(Prompt));
            Write(bytes.ToArray());
        }

        #endregion The port

        #region Commands

        private void Execute(string line)
        {
            _commands.Add(line);
            var w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                Reply(string.Empty);
                return;
            }

            try
            {
                if (!Command(w[0].ToLowerInvariant(), w.Skip(1).ToArray()))
                {
                    Refuse("Unknown command: " + line.Trim());
                }
            }
            catch (FormatException)
            {
                Refuse("Bad value: " + line.Trim());
            }
            catch (IndexOutOfRangeException)
            {
                Refuse("Missing value: " + line.Trim());
            }
        }

        private static string Lower(string[] args, int index)
        {
            return args.Length > index ? args[index].ToLowerInvariant() : string.Empty;
        }

        private static double Number(string text)
        {
            return double.Parse(text.Replace(',', '.'), NumberStyles.Float, Invariant);
        }

        private static bool OnOff(string text)
        {
            switch (text)
            {
                case "on":
                case "1":
                    return true;
                case "off":
                case "0":
                    return false;
                default:
                    throw new FormatException();
            }
        }

        private static string OnOff(bool on)
        {
            return on ? "ON" : "OFF";
        }

        /// <summary>
        /// Carry out a command; false when the device does not know it.
        /// </summary>
        private bool Command(string key, string[] args)
        {
            var arg = Lower(args, 0);
            switch (key)
            {
                case "software":
                    return Software(arg, args);
                case "a5version":
                    return IsLinux && Answer(A5Version);
                case "a5kernelversion":
                    return IsLinux && Answer(KernelVersion);
                case "whversion":
                    return IsLinux && Answer(WagonHoundVersion);
                case "id":
                    return Answer(Hash(Encoding.ASCII.GetBytes(SerialNumber)).Substring(0, 16).ToUpperInvariant());
                case "datetime":
                    return Answer(DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss", Invariant));
                case "serialnum":
                    SerialNumber = args[1];
                    return Answer(string.Empty);
                case "has":
                    return Has(arg);
                case "status":
                    return Status(arg, args);
                case "params":
                    return Answer(string.Format(Invariant,
                        "METHOD: {0}\r\nINT TIME: {1:0.000}\r\nAVERAGES: {2}\r\nAUTO INT: {3} (MAX {4:0.000})\r\nCAL: {5}\r\nBASELINING: {6}\r\nREFERENCING: {7}",
                        Method, IntegrationTime, Averages, OnOff(AutoIntegration), MaxAutoIntegrationTime, OnOff(Calibrated),
                        OnOff(Baselining), OnOff(Referencing)));
                case "voltages":
                    return Answer(string.Format(Invariant, "5V: {0:0.00}\r\n3V3: {1:0.00}\r\nLASER: {2:0.00}", 5.02, 3.31, EffectiveLevel > 0 ? 2.1 : 0.0));
                case "ad_read":
                    return Answer(string.Format(Invariant, "AD0: {0}\r\nAD1: {1}\r\nAD2: {2}", 4112, 2716, EffectiveLevel > 0 ? 1720 : 0));
                case "temps":
                    return Answer(string.Format(Invariant, "LASER: {0:0.0} C\r\nCCD: {1:0.0} C\r\nPCB: {2:0.0} C", LaserTemperature, CcdTemperature, PcbTemperature));
                case "itemp":
                    return Answer(string.Format(Invariant, "ITEMP: {0:0.0} C", CcdTemperature));
                case "ldtemp":
                    LaserSetPoint = args.Length > 0 ? Number(args[0]) : LaserSetPoint;
                    return Answer(string.Format(Invariant, "LD TEMP: {0:0.0} C  SET = {1:0.0} C", LaserTemperature, LaserSetPoint));
                case "cooling":
                    return Answer("TEC: ON  CCD: " + CcdTemperature.ToString("0.0", Invariant) + " C");
                case "fan":
                    return Answer("FAN: " + OnOff(EffectiveLevel > 0 || PcbTemperature > 35));
                case "bpr":
                    return Answer("BPR: none");
                case "power":
                    return Answer("CCD POWER: ON");
                case "range":
                    return Answer(string.Format(Invariant, "RANGE: {0:D4} {1:D4}", CalibratedFirstWavenumber, CalibratedFirstWavenumber + CalibratedCount - 1));
                case "method":
                    Method = int.Parse(args[0], Invariant);
                    return Answer(string.Empty);
                case "laserpwr":
                    return Laser(arg, args);
                case "shutter":
                    return Shutter(arg);
                case "raster":
                    return Raster(arg, args);
                case "referencing":
                    Referencing = args.Length == 0 ? Referencing : OnOff(arg);
                    return Answer("REFERENCING: " + OnOff(Referencing));
                case "baselining":
                    Baselining = args.Length == 0 ? Baselining : OnOff(arg);
                    return Answer("BASELINING: " + OnOff(Baselining));
                case "cal":
                    return Cal(arg, args);
                case "int_time":
                    return IntTime(arg, args);
                case "averages":
                    if (args.Length > 0)
                    {
                        var averages = int.Parse(args[0], Invariant);
                        if (averages < 0 || averages > 100)
                        {
                            throw new FormatException();
                        }

                        Averages = Math.Max(1, averages);
                    }

                    return Answer("AVERAGES: " + Averages);
                case "drs":
                    return IsLinux && Drs(arg, args);
                case "start":
                    return Start(arg, null);
                case "sample":
                    return IsLinux && Start(string.Empty, args[0]);
                case "abort":
                    return Answer(string.Empty);
                case "read":
                    return Read(arg);
                case "correlate":
                    return IsLinux && Correlate(args[0]);
                case "lib":
                    return Library(arg, args);
                case "ls":
                    return IsLinux && List(args[0]);
                case "del":
                    return IsLinux && Delete(args[0]);
                case "restore":
                    return IsLinux && Restore(args[0]);
                case "generate_crypt":
                    return IsLinux && GenerateCrypt();
                case "upload":
                case "uploadsha1":
                    return IsLinux && StartUpload(args[0], int.Parse(args[1], Invariant), key == "uploadsha1", 0);
                case "uploadpacket":
                    return IsLinux && StartUpload(args[1], int.Parse(args[2], Invariant), true, int.Parse(args[0], Invariant));
                case "download":
                case "downloadsha1":
                    return IsLinux && Announce(args[0], key == "downloadsha1");
                case "downloadpacket":
                    return IsLinux && StartPackets(int.Parse(args[0], Invariant), FileOrNull(args[1]), "No such file: " + args[1]);
                case "sync":
                    return IsLinux && Sync(arg, args);
                case "stepper":
                    return Kind == SpectrometerKind.FoxCreek && StepperCommand(args);
                case "profiler":
                    return IsLinux && ProfilerCommand(arg, args);
                case "bc":
                    return IsLinux && Answer(arg == "read" ? Barcode ?? string.Empty : "BARCODE: " + (Barcode == null ? "NO CODE" : "CODE"));
                case "barcode":
                    return IsLinux && Answer(Barcode ?? string.Empty);
                case "reboot":
                    Answer("Rebooting");
                    Reboot();
                    return true;
                case "firmwareupdate":
                    return IsLinux && FirmwareUpdate(args[0]);
                case "factory":
                    return IsLinux && Factory(arg);
                case "selftest":
                    return IsLinux && SelfTest();
                case "ycal":
                    return IsLinux && YCal(arg, Lower(args, 1));
                default:
                    return false;
            }
        }

        private bool Answer(string payload)
        {
            if (payload == null)
            {
                return false;
            }

            Reply(payload);
            return true;
        }

        private double LaserTemperature
        {
            get { return LaserSetPoint + (EffectiveLevel > 0 ? 0.3 : 0); }
        }

        private double CcdTemperature
        {
            get { return -10.0; }
        }

        private double PcbTemperature
        {
            get { return 31.5 + (EffectiveLevel > 0 ? 2 : 0); }
        }

        private bool Software(string arg, string[] args)
        {
            switch (arg)
            {
                case "":
                    return Answer("SOFTWARE: " + OnOff(SoftwareOn) + (TransferOn ? "  TRANSFER: ON" : string.Empty));
                case "on":
                case "off":
                    SoftwareOn = OnOff(arg);
                    return Answer(string.Empty);
                case "model":
                    return Answer(Model);
                case "serial":
                    return Answer(SerialNumber);
                case "firmware":
                    return Answer(Kind == SpectrometerKind.Benchtop ? "V" + Firmware : Firmware);
                case "transfer":
                    var mode = Lower(args, 1);
                    if (mode == "on" || mode == "off")
                    {
                        TransferOn = OnOff(mode);
                    }

                    return Answer(string.Empty);
                default:
                    return false;
            }
        }

        private bool Has(string what)
        {
            var values = new Dictionary<string, string>
            {
                // as the program numbers them (FirmwareUpdateManager): 1 Linux, 2 MQX benchtop, 4 MQX handheld
                ["processor"] = IsLinux ? "1" : Kind == SpectrometerKind.FoxCreek ? "2" : Kind == SpectrometerKind.Handheld ? "4" : "0",
                ["raster"] = Kind == SpectrometerKind.Handheld ? "0" : "1",
                ["wavelength"] = Wavelength.ToString(Invariant),
                ["range"] = CalibratedFirstWavenumber.ToString("D4", Invariant) + CalibratedCount.ToString("D4", Invariant),
                ["laserpwrs"] = LaserLevels.Length.ToString(Invariant),
                ["drs"] = IsLinux ? "1" : "0",
                ["json"] = IsLinux ? "1" : "0",
                ["data"] = "1"
            };
            if (what == "all")
            {
                return Answer(string.Join("\r\n", values.Select(v => v.Key.ToUpperInvariant() + ": " + v.Value)));
            }

            string value;
            return values.TryGetValue(what, out value) && Answer(value);
        }

        private bool Status(string arg, string[] args)
        {
            switch (arg)
            {
                case "":
                    return Answer(string.Format(Invariant, "MODEL: {0}\r\nSERIAL: {1}\r\nLASER: {2} LEVEL {3}\r\nINTERLOCK: {4}\r\nLASER TEMP: {5:0.0} C",
                        Model, SerialNumber, OnOff(EffectiveLevel > 0), LaserLevel, InterlockClosed ? "CLOSED" : "OPEN", LaserTemperature));
                case "magsw":
                    return Answer(Kind == SpectrometerKind.Handheld
                        ? "INTERLOCK " + (InterlockClosed ? "ACTIVE" : "INACTIVE")
                        : "MAGSW: " + (InterlockClosed ? "SAFE" : "UNSAFE"));
                case "ready":
                    return IsLinux && Answer("READY: " + (InterlockClosed ? "TRUE" : "FALSE"));
                case "threshold":
                    MatchThreshold = args.Length > 1 ? Number(args[1]) : MatchThreshold;
                    return Answer("THRESHOLD: " + MatchThreshold.ToString("0.00", Invariant));
                case "one_wire":
                    if (!IsLinux)
                    {
                        return Answer("ONE_WIRE NOT SUPPORTED");
                    }

                    if (Tip == null)
                    {
                        return Answer("ONE_WIRE NOT DETECTED");
                    }

                    return Answer(string.Join("\r\n", "ONE_WIRE DETECTED", "ROM ID: " + Hash(Encoding.ASCII.GetBytes(Tip.SerialNumber)).Substring(0, 16),
                        "Part Number: " + Tip.PartNumber, "Serial Number: " + Tip.SerialNumber, "Lot Number: " + Tip.LotNumber,
                        "Tip Type: " + Tip.Type.ToString(Invariant), "Manufacture Date: " + Tip.ManufactureDate,
                        "Expiration Date: " + Tip.ExpirationDate, "Revision: " + Tip.Revision));
                default:
                    return false;
            }
        }

        private bool Laser(string arg, string[] args)
        {
            switch (arg)
            {
                case "":
                    return Answer(string.Format(Invariant, "LASER: {0}  LEVEL: {1}  LASER DAC: {2:D3}  CLASS: {3}",
                        OnOff(EffectiveLevel > 0), LaserLevel, LaserLevel > 0 ? LaserLevels[LaserLevel - 1] : 0, LaserClass));
                case "on":
                case "off":
                    LaserOn = OnOff(arg);
                    return Answer(string.Empty);
                case "config":
                case "select":
                    return SelectLevel(args[1]);
                case "class":
                    LaserClass = int.Parse(args[1], Invariant);
                    return Answer(string.Empty);
                case "levels":
                    var values = args.Skip(1).Where(a => a != "show").Select(a => int.Parse(a, Invariant)).ToList();
                    if (values.Count == 2 * LaserLevels.Length)
                    {
                        values = values.Where((v, i) => i % 2 == 1).ToList();
                    }

                    if (values.Count == LaserLevels.Length)
                    {
                        LaserLevels = values.ToArray();
                    }
                    else if (values.Count != 0)
                    {
                        throw new FormatException();
                    }

                    return Answer(string.Join("\r\n", LaserLevels.Select((v, i) => string.Format(Invariant, "LEVEL {0}: {1}", i + 1, v))));
                default:
                    return SelectLevel(arg);
            }
        }

        private bool SelectLevel(string text)
        {
            var level = int.Parse(text, Invariant);
            if (level < 0 || level > LaserLevels.Length)
            {
                throw new FormatException();
            }

            LaserLevel = level;
            ShutterOpen = ShutterOpen || Kind != SpectrometerKind.FoxCreek;
            return Answer(string.Empty);
        }

        private bool Shutter(string arg)
        {
            switch (arg)
            {
                case "":
                    break;
                case "close":
                    ShutterOpen = false;
                    break;
                case "open":
                case "polarize":
                    ShutterOpen = true;
                    Polarize = arg == "polarize";
                    break;
                default:
                    var position = int.Parse(arg, Invariant);
                    if (position < 0 || position > LaserLevels.Length)
                    {
                        throw new FormatException();
                    }

                    LaserLevel = position;
                    ShutterOpen = position > 0;
                    break;
            }

            return Answer("SHUTTER: " + (ShutterOpen ? "OPEN" : "CLOSED") + " POSITION: " + LaserLevel + (Polarize ? " POLARIZED" : string.Empty));
        }

        private bool Raster(string arg, string[] args)
        {
            if (arg == "config")
            {
                arg = Lower(args, 1);
            }

            if (arg == "on" || arg == "off")
            {
                RasterOn = OnOff(arg);
                return Answer(string.Empty);
            }

            return arg == string.Empty && Kind != SpectrometerKind.Handheld &&
                   Answer(string.Format(Invariant, "Raster: {0}\r\nBoost: {1:D3} for {2:D3} ms\r\nRaster 1: {3}\r\nRaster 2: {4}",
                       OnOff(RasterOn), 100, 250, 60, 85));
        }

        private bool Cal(string arg, string[] args)
        {
            switch (arg)
            {
                case "":
                    return Answer(string.Format(Invariant, "CAL: {0}\r\nCOEFFS: {1:0.000} {2:0.000} {3:0.000000} 0", OnOff(Calibrated),
                        PixelWavenumber(0), PixelWavenumber(1) - PixelWavenumber(0), 2.5e-4));
                case "on":
                case "off":
                    Calibrated = OnOff(arg);
                    return Answer(string.Empty);
                case "date":
                    return Answer(LastCalibration.ToString("yyyy-MM-dd HH:mm:ss", Invariant));
                case "validate":
                    return Answer(string.Format(Invariant, "CHI-SQUARE: {0:0.0000}", _chiSquare));
                case "start":
                    return CalibrateXAxis(args);
                case "timer":
                    CalTimerHours = int.Parse(args[1], Invariant);
                    return Answer(string.Empty);
                case "yaxis":
                    YAxisCalibration = args.Length > 1 ? OnOff(Lower(args, 1)) : YAxisCalibration;
                    return Answer("YAXIS: " + OnOff(YAxisCalibration));
                case "screen":
                    return Answer(string.Empty);
                default:
                    return false;
            }
        }

        private bool IntTime(string arg, string[] args)
        {
            switch (arg)
            {
                case "":
                    return Answer(string.Format(Invariant, "INT TIME: {0:0.000}", IntegrationTime));
                case "auto":
                    AutoIntegration = OnOff(Lower(args, 1));
                    return Answer(string.Empty);
                case "max":
                    MaxAutoIntegrationTime = Number(args[1]);
                    return Answer(string.Empty);
                case "set":
                    SavedIntegrationTime = IntegrationTime = Number(args[1]);
                    return Answer(string.Empty);
                default:
                    IntegrationTime = Number(args[0]);
                    return Answer(string.Empty);
            }
        }

        private bool Drs(string arg, string[] args)
        {
            switch (arg)
            {
                case "on":
                case "off":
                    DrsOn = OnOff(arg);
                    break;
                case "mode":
                    DrsSolid = OnOff(Lower(args, 1));
                    break;
                case "samples":
                    DrsSamples = int.Parse(args[1], Invariant);
                    break;
                case "int_time":
                    DrsIntegrationTime = Number(args[1]);
                    break;
                case "threshold":
                    DrsThreshold = Number(args[1]);
                    break;
                default:
                    return arg == string.Empty && Answer(string.Format(Invariant, "DRS: {0} MODE: {1} SAMPLES: {2} INT TIME: {3:0.000} THRESHOLD: {4:0.00}",
                        OnOff(DrsOn), DrsSolid ? 1 : 0, DrsSamples, DrsIntegrationTime, DrsThreshold));
            }

            return Answer(string.Empty);
        }

        #endregion Commands

        #region Acquisition

        private bool Start(string arg, string procedure)
        {
            var matching = arg == "match";
            var level = EffectiveLevel;
            var time = IntegrationTime;
            var frames = Averages;
            if (Method == 2 && DrsOn)
            {
                time = DrsIntegrationTime;
                frames = DrsSamples;
            }
            else if (Method == 3 && Profiler.On)
            {
                time = Profiler.IntegrationTime;
                level = Profiler.LaserOn ? Profiler.Level : 0;
            }

            var milliwatts = LaserMilliwatts(level);
            if (milliwatts > 0 && !InterlockClosed)
            {
                Refuse("INTERLOCK OPEN");
                return true;
            }

            var rates = Rates(Sample);
            var auto = AutoIntegration || arg == "auto";
            if (auto)
            {
                time = AutoIntegrationTime(rates, milliwatts, MaxAutoIntegrationTime);
            }

            _last = new Acquisition
            {
                Time = DateTime.Now,
                IntegrationTime = time,
                Averages = frames,
                Level = level,
                AutoIntegration = auto,
                Referencing = Referencing,
                Calibrated = Calibrated,
                Baselined = Baselining,
                Counts = Exposure(rates, time, milliwatts, frames),
                Dark = Exposure(rates, time, 0, frames)
            };

            if (!IsLinux)
            {
                // an MQX device tells the integration time it used
                return Answer(IsMqx ? time.ToString("0.0000", Invariant) : string.Empty);
            }

            var item = SpectrumJson(_last, matching, procedure);
            var path = Recent + _last.Time.ToString("yyyyMMdd_HHmmss_fff", Invariant) + ".json";
            PutFile(path, Encoding.UTF8.GetBytes(new JArray(item).ToString()));
            Audit("Sample", "SampleSaved", (string)item["Name"]);
            Reply(path);
            return true;
        }

        /// <summary>
        /// The counts the device reports: the reference taken off when it references, then calibrated and baselined
        /// as it is set to.
        /// </summary>
        private static double[] Result(Acquisition acquisition)
        {
            var counts = acquisition.Referencing ? Subtract(acquisition.Counts, acquisition.Dark) : acquisition.Counts;
            return Process(counts, acquisition.Calibrated, acquisition.Baselined);
        }

        private static double[] ForMatching(Acquisition acquisition)
        {
            return Process(Subtract(acquisition.Counts, acquisition.Dark), true, true);
        }

        private JObject SpectrumJson(Acquisition acquisition, bool matching, string procedure)
        {
            var item = new JObject
            {
                ["Name"] = "Sample " + acquisition.Time.ToString("yyyy-MM-dd HH:mm:ss", Invariant),
                ["SampleId"] = Guid.NewGuid().ToString(),
                ["Username"] = DeviceUser ?? string.Empty,
                ["IntTime"] = acquisition.IntegrationTime,
                ["SerialNum"] = SerialNumber,
                ["AcquireDateTime"] = acquisition.Time,
                ["Comment"] = string.Empty,
                ["ITemp"] = CcdTemperature,
                ["LdTemp"] = LaserTemperature,
                ["PcbTemp"] = PcbTemperature,
                ["FirstWavenumber"] = acquisition.Calibrated ? CalibratedFirstWavenumber : 0,
                ["Intensities"] = Floats(Result(acquisition)),
                ["Calibrated"] = acquisition.Calibrated,
                ["AutoInt"] = acquisition.AutoIntegration,
                ["Referencing"] = acquisition.Referencing,
                ["Baselined"] = acquisition.Baselined,
                ["LaserPwr"] = acquisition.Level,
                ["LaserPwrLevel"] = acquisition.Level,
                ["Wavelength"] = Wavelength,
                ["Averages"] = acquisition.Averages,
                ["LastCalDateTime"] = LastCalibration,
                ["FirmwareVersion"] = A5Version,
                ["Correlations"] = new JArray(),
                ["Mixtures"] = new JArray()
            };
            item["IntensitiesCount"] = ((JArray)item["Intensities"]).Count;
            if (acquisition.Referencing)
            {
                item["RefIntensities"] = Floats(Process(acquisition.Dark, acquisition.Calibrated, false));
            }

            if (procedure != null)
            {
                item["OperatingProcedure"] = new JObject { ["Guid"] = procedure };
            }

            if (matching)
            {
                item["Correlations"] = Correlations(CalibratedFirstWavenumber, ForMatching(acquisition));
            }

            return item;
        }

        private JArray Correlations(int firstWavenumber, IList<double> spectrum)
        {
            var correlations = new JArray();
            foreach (var match in Match(firstWavenumber, spectrum).Take(5))
            {
                var correlation = (JObject)match.Item2.DeepClone();
                correlation["SourceLibrary"] = match.Item1;
                correlation["MatchScore"] = Math.Round(match.Item3, 4);
                correlations.Add(correlation);
            }

            return correlations;
        }

        private static JArray Floats(IEnumerable<double> values)
        {
            return new JArray(values.Select(v => (float)Math.Round(v, 2)));
        }

        private bool Read(string what)
        {
            if (IsLinux)
            {
                return false;
            }

            if (_last == null)
            {
                ReplyCounts(new double[Pixels]);
                return true;
            }

            switch (what)
            {
                case "":
                    ReplyCounts(Kind == SpectrometerKind.FoxCreek
                        ? Process(_last.Counts, _last.Calibrated, _last.Baselined)
                        : Result(_last));
                    return true;
                case "reference":
                    ReplyCounts(Process(_last.Dark, _last.Calibrated, _last.Baselined));
                    return true;
                case "cal":
                case "clean":
                    var counts = _last.Referencing ? Subtract(_last.Counts, _last.Dark) : _last.Counts;
                    ReplyCounts(Process(counts, true, what == "clean"));
                    return true;
                case "match":
                    if (_lastMatch == null)
                    {
                        Refuse("No match");
                        return true;
                    }

                    var peak = Math.Max(_lastMatch.Item2.Max(), 1);
                    ReplyCounts(_lastMatch.Item2.Select(v => v * 60000 / peak).ToArray());
                    return true;
                default:
                    return false;
            }
        }

        private bool Correlate(string path)
        {
            var data = FileOrNull(path);
            if (data == null)
            {
                Refuse("No such file: " + path);
                return true;
            }

            var token = JToken.Parse(Encoding.UTF8.GetString(data));
            var item = (JObject)((token as JArray)?.First ?? token);
            var values = item["Intensities"].Select(v => (double)v).ToArray();
            item["Correlations"] = Correlations((int?)item["FirstWavenumber"] ?? 0, RemoveBaseline(values));
            var result = Recent + "correlate_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff", Invariant) + ".json";
            PutFile(result, Encoding.UTF8.GetBytes(new JArray(item).ToString()));
            return Answer(result);
        }

        #endregion Acquisition

        #region Libraries and files

        private bool Library(string arg, string[] args)
        {
            var kind = Lower(args, 1);
            switch (arg)
            {
                case "count":
                    return Answer(LibraryNames(true).Count.ToString(Invariant));
                case "reload":
                case "status":
                    return Answer(string.Format(Invariant, "LIBRARIES LOADED: {0}", LibraryNames(true).Count));
                case "match":
                    if (_last == null)
                    {
                        return Answer("ERROR: no spectrum");
                    }

                    var best = Match(CalibratedFirstWavenumber, ForMatching(_last)).FirstOrDefault();
                    if (best == null)
                    {
                        _lastMatch = null;
                        return Answer("ERROR: no match");
                    }

                    _lastMatch = Tuple.Create((string)best.Item2["Name"], best.Item2["Intensities"].Select(v => (double)v).ToArray());
                    return Answer("\r\n" + _lastMatch.Item1);
                case "list":
                    if (!IsLinux)
                    {
                        return false;
                    }

                    // The licensed (stj, wysri) libraries stay locked: this device holds no licence for them.
                    return Answer(kind != "user" ? string.Empty : string.Join("\r\n",
                        LibraryNames(true).Select(n => LibraryLine(n, true)).Concat(LibraryNames(false).Select(n => LibraryLine(n, false)))));
                case "enable":
                case "disable":
                    if (!IsLinux)
                    {
                        return false;
                    }

                    var name = string.Join(" ", args.Skip(2));
                    var enable = arg == "enable";
                    if (kind != "user" || !LibraryNames(!enable).Contains(name) && !LibraryNames(enable).Contains(name))
                    {
                        Refuse("Did not find library " + name);
                        return true;
                    }

                    MoveTree(UserSpectra + (enable ? "disabled/" : "enabled/") + name + "/", UserSpectra + (enable ? "enabled/" : "disabled/") + name + "/");
                    return Answer(string.Empty);
                case "rename":
                    var from = args[1];
                    var to = args[2];
                    var folder = LibraryNames(true).Contains(from) ? "enabled/" : LibraryNames(false).Contains(from) ? "disabled/" : null;
                    if (!IsLinux || folder == null)
                    {
                        return IsLinux && Answer(Nak + "Did not find library " + from);
                    }

                    MoveTree(UserSpectra + folder + from + "/", UserSpectra + folder + to + "/");
                    return Answer(string.Empty);
                case "ver":
                    var library = FileOrNull("/torratra/stjapan/RAMFULL.srd");
                    return IsLinux && Answer(library == null ? Nak + "No STJ library" : "STJ libraries ver. " + library[0].ToString(Invariant));
                default:
                    return false;
            }
        }

        private List<string> LibraryNames(bool enabled)
        {
            var folder = UserSpectra + (enabled ? "enabled/" : "disabled/");
            return _files.Keys.Where(k => k.StartsWith(folder, StringComparison.Ordinal) && k.IndexOf('/', folder.Length) > 0)
                .Select(k => k.Substring(folder.Length, k.IndexOf('/', folder.Length) - folder.Length)).Distinct().ToList();
        }

        private string LibraryLine(string name, bool enabled)
        {
            var folder = UserSpectra + (enabled ? "enabled/" : "disabled/") + name + "/";
            return string.Format(Invariant, "{0}/\t{1} spectra\t{2}", name, _files.Keys.Count(k => k.StartsWith(folder, StringComparison.Ordinal)),
                enabled ? "(E)" : "(D)");
        }

        private void MoveTree(string from, string to)
        {
            foreach (var key in _files.Keys.Where(k => k.StartsWith(from, StringComparison.Ordinal)).ToList())
            {
                _files[to + key.Substring(from.Length)] = _files[key];
                _files.Remove(key);
            }
        }

        private byte[] FileOrNull(string path)
        {
            byte[] data;
            return _files.TryGetValue(path, out data) ? data : null;
        }

        private void PutFile(string path, byte[] data)
        {
            byte[] previous;
            if (_files.TryGetValue(path, out previous))
            {
                _previous[path] = previous;
            }

            _files[path] = data;
        }

        private List<string> Tree(string path)
        {
            var folder = path.EndsWith("/") ? path : path + "/";
            return _files.Keys.Where(k => k.StartsWith(folder, StringComparison.Ordinal)).ToList();
        }

        private bool List(string path)
        {
            var folder = path.EndsWith("/") ? path : path + "/";
            var entries = Tree(path).Select(k => k.Substring(folder.Length)).Select(k => k.Contains("/") ? k.Substring(0, k.IndexOf('/') + 1) : k)
                .Distinct().ToList();
            if (!entries.Any() && !_files.ContainsKey(path))
            {
                return Answer(Nak + "No such directory: " + path);
            }

            return Answer(entries.Any() ? string.Join("\r\n", entries) : path);
        }

        private bool Delete(string path)
        {
            var files = path == "recent" ? Tree(Recent) : _files.ContainsKey(path) ? new List<string> { path } : Tree(path);
            if (!files.Any())
            {
                return path == "recent" ? Answer(string.Empty) : Answer(Nak + "No such file: " + path);
            }

            files.ForEach(f => _files.Remove(f));
            return Answer(string.Empty);
        }

        private bool Restore(string path)
        {
            byte[] previous;
            if (!_previous.TryGetValue(path, out previous))
            {
                return Answer(Nak + "Nothing to restore: " + path);
            }

            _previous.Remove(path);
            _files[path] = previous;
            return Answer(string.Empty);
        }

        /// <summary>
        /// Decrypt the licensed libraries with the access file. This device holds no licence: it always refuses.
        /// </summary>
        private bool GenerateCrypt()
        {
            var access = new[] { "/torratra/stjapan/access_file.acc", "/torratra/wysri/access_file.acc" }.FirstOrDefault(_files.ContainsKey);
            return Answer(Nak + (access == null
                ? "No access file"
                : string.Format("Access file {0} is not valid for instrument {1}", access, SerialNumber)));
        }

        #endregion Libraries and files

        #region Transfers

        private static string Hash(byte[] data)
        {
            using (var sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }

        private static uint Sum(IEnumerable<byte> data)
        {
            uint sum = 0;
            foreach (var b in data)
            {
                sum += b;
            }

            return sum;
        }

        /// <summary>
        /// Announce a file by its length; it goes out when the program sends ACK.
        /// </summary>
        private bool Announce(string path, bool sha1)
        {
            // the device's log: the commands it received
            var data = path == DeviceLog ? Encoding.UTF8.GetBytes(string.Join("\n", _commands)) : FileOrNull(path);
            if (data == null)
            {
                return Answer(Nak + "No such file: " + path);
            }

            return Announce(data, sha1);
        }

        private bool Announce(byte[] data, bool sha1)
        {
            Reply(data.Length.ToString(Invariant));
            _download = new Download { Data = data, Sha1 = sha1 };
            return true;
        }

        private void SendDownload()
        {
            var download = _download;
            _download = null;
            var bytes = new List<byte>(download.Data);
            if (download.Sha1)
            {
                bytes.AddRange(Encoding.ASCII.GetBytes(Hash(download.Data)));
                bytes.Add(0);
            }
            else
            {
                bytes.AddRange(BitConverter.GetBytes(Sum(download.Data)));
            }

            if (_corruptNextDownload && download.Data.Length > 0)
            {
                _corruptNextDownload = false;
                bytes[download.Data.Length / 2] ^= 0x20;
            }

            bytes.AddRange(Latin1.GetBytes(Prompt));
            Write(bytes.ToArray());
        }

        private bool StartUpload(string path, int length, bool sha1, int packet)
        {
            Reply(string.Empty);
            _upload = new Upload(this, length, sha1, packet, data => PutFile(path, data));
            return true;
        }

        private bool StartPackets(int packet, byte[] data, string missing)
        {
            if (data == null)
            {
                return Answer(Nak + missing);
            }

            Reply(data.Length.ToString(Invariant));
            _packets = new PacketDownload(this, data, Math.Min(packet, MaxPacket));
            return true;
        }

        private string SyncFolder(string type)
        {
            return type == "spectra" ? Recent : SyncRoot + (type == "licenselibrary" ? "licensedregisters" : type) + "/";
        }

        private bool Sync(string type, string[] args)
        {
            var action = Lower(args, 1);
            if (type == "flush")
            {
                if (action == "get")
                {
                    _lastTar.ForEach(f => _files.Remove(f));
                    _lastTar.Clear();
                }

                return Answer(string.Empty);
            }

            var folder = SyncFolder(type);
            switch (action)
            {
                case "add":
                    var name = args[2];
                    Reply(string.Empty);
                    _upload = new Upload(this, int.Parse(args[3], Invariant), true, 0, data => PutFile(folder + name, data));
                    return true;
                case "get":
                    if (args.Length > 2)
                    {
                        return Announce(folder + args[2], true);
                    }

                    var names = SyncNames(type, folder);
                    var list = new JObject { ["FileType"] = type, ["SyncNames"] = names };
                    return Announce(Encoding.UTF8.GetBytes(list.ToString(Formatting.None)), true);
                case "del":
                    return Delete(folder + args[2]);
                case "tar":
                    var files = Tree(folder);
                    _lastTar.AddRange(files);
                    return StartPackets(int.Parse(args[2], Invariant), TarGz(folder, files), string.Empty);
                default:
                    return false;
            }
        }

        /// <summary>
        /// The files as a gzipped tar (ustar), named from the folder.
        /// </summary>
        private byte[] TarGz(string folder, IEnumerable<string> files)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    foreach (var file in files)
                    {
                        var data = _files[file];
                        var header = new byte[512];
                        Encoding.ASCII.GetBytes(file.Substring(folder.Length)).CopyTo(header, 0);
                        Encoding.ASCII.GetBytes("0000644\0").CopyTo(header, 100);
                        Encoding.ASCII.GetBytes("0000000\0").CopyTo(header, 108);
                        Encoding.ASCII.GetBytes("0000000\0").CopyTo(header, 116);
                        Encoding.ASCII.GetBytes(Convert.ToString(data.Length, 8).PadLeft(11, '0') + "\0").CopyTo(header, 124);
                        Encoding.ASCII.GetBytes(Convert.ToString(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 8).PadLeft(11, '0') + "\0").CopyTo(header, 136);
                        header[156] = (byte)'0';
                        Encoding.ASCII.GetBytes("ustar\0" + "00").CopyTo(header, 257);
                        for (var i = 148; i < 156; i++)
                        {
                            header[i] = (byte)' ';
                        }

                        Encoding.ASCII.GetBytes(Convert.ToString(header.Sum(b => (int)b), 8).PadLeft(6, '0') + "\0 ").CopyTo(header, 148);
                        gzip.Write(header, 0, 512);
                        gzip.Write(data, 0, data.Length);
                        gzip.Write(new byte[(512 - data.Length % 512) % 512], 0, (512 - data.Length % 512) % 512);
                    }

                    gzip.Write(new byte[1024], 0, 1024);
                }

                return output.ToArray();
            }
        }

        #endregion Transfers

        #region Firmware and factory

        /// <summary>
        /// Start again: the settings go back to their power-up values and the firmware images waiting in the depot
        /// (or on the boot partition) are installed.
        /// </summary>
        private void Reboot()
        {
            var images = new[] { Depot + "NorthFork", Depot + "foxcreek.bin", Depot + "WagonHound.tar.gz", Fat32 + "TorraTra_Vybrid.bin", Fat32 + "VCOMM_ProcessorCPP" };
            foreach (var image in images.Where(_files.ContainsKey))
            {
                _installed[image.Substring(image.LastIndexOf('/') + 1)] = Hash(_files[image]);
                if (image.StartsWith(Depot, StringComparison.Ordinal))
                {
                    _files.Remove(image);
                }
            }

            BootCount++;
            PowerUp();
        }

        /// <summary>
        /// Run an update script of the depot: it installs the packages that wait there, and the device starts again.
        /// </summary>
        private bool FirmwareUpdate(string script)
        {
            if (!_files.ContainsKey(Depot + script))
            {
                return Answer(Nak + "No such script: " + Depot + script);
            }

            foreach (var package in Tree(Depot).Where(f => f != Depot + script && f != Depot + "eeprom.json"))
            {
                _installed[package.Substring(Depot.Length)] = Hash(_files[package]);
                _files.Remove(package);
            }

            Answer("Updating");
            Reboot();
            return true;
        }

        private JObject Eeprom()
        {
            return new JObject
            {
                ["Model"] = Model,
                ["SerialNumber"] = SerialNumber,
                ["Wavelength"] = Wavelength,
                ["LaserClass"] = LaserClass,
                ["LaserLevels"] = new JArray(LaserLevels),
                ["FirstWavenumber"] = CalibratedFirstWavenumber,
                ["WavenumberCount"] = CalibratedCount
            };
        }

        private void ApplyEeprom(JObject eeprom)
        {
            SerialNumber = (string)eeprom["SerialNumber"] ?? SerialNumber;
            LaserClass = (int?)eeprom["LaserClass"] ?? LaserClass;
            LaserLevels = eeprom["LaserLevels"]?.Select(l => (int)l).ToArray() ?? LaserLevels;
        }

        private bool Factory(string arg)
        {
            const string file = Depot + "eeprom.json";
            switch (arg)
            {
                case "get":
                case "upload":
                    PutFile(file, Encoding.UTF8.GetBytes(Eeprom().ToString()));
                    return Answer(string.Empty);
                case "save":
                    var data = FileOrNull(file);
                    if (data == null)
                    {
                        return Answer(Nak + "No " + file);
                    }

                    var previous = Eeprom();
                    ApplyEeprom(JObject.Parse(Encoding.UTF8.GetString(data)));
                    _previous["eeprom"] = Encoding.UTF8.GetBytes(previous.ToString());
                    return Answer(string.Empty);
                case "restore":
                    byte[] saved;
                    if (!_previous.TryGetValue("eeprom", out saved))
                    {
                        return Answer(Nak + "No previous EEPROM");
                    }

                    ApplyEeprom(JObject.Parse(Encoding.UTF8.GetString(saved)));
                    return Answer(string.Empty);
                case "eeprom":
                    LaserLevels = (int[])_factoryLevels.Clone();
                    return Answer(string.Empty);
                case "clear":
                    _files.Remove(file);
                    return Answer(string.Empty);
                default:
                    return false;
            }
        }

        /// <summary>
        /// The y-axis (intensity) calibration: the ratios of the last calibration against the golden ones.
        /// </summary>
        private bool YCal(string arg, string sub)
        {
            switch (arg)
            {
                case "calibrate":
                    _yCalRatios = _yCalGolden.Select(g => Math.Round(g * (Calibrated ? 1.0 : 0.97), 3)).ToArray();
                    if (sub == "save")
                    {
                        YAxisCalibration = true;
                    }

                    return Answer(string.Empty);
                case "ta":
                    _yCalGolden = (double[])_yCalRatios.Clone();
                    return Answer(string.Empty);
                case "ratios":
                    return Answer(string.Join(" ", _yCalRatios.Select(r => r.ToString("0.000", Invariant))));
                default:
                    return false;
            }
        }

        /// <summary>
        /// The system suitability test: the device's checks, passed when all hold and the x-axis is calibrated; kept for
        /// the sync as a result and an audit event.
        /// </summary>
        private bool SelfTest()
        {
            DateTime expiry;
            var tipExpiry = DateTime.TryParse(Tip?.ExpirationDate, Invariant, DateTimeStyles.AssumeUniversal, out expiry)
                ? new DateTimeOffset(expiry).ToUnixTimeSeconds() : 0;
            var passed = InterlockClosed && LaserLevels.All(l => l > 0) && Math.Abs(CcdTemperature + 10) < 1 && Calibrated;
            var result = new JObject
            {
                ["SstId"] = Guid.NewGuid(),
                ["Timestamp"] = DateTime.UtcNow,
                ["DeviceSerialNum"] = SerialNumber,
                ["UserName"] = DeviceUser ?? string.Empty,
                ["Passed"] = passed,
                ["DeviceMetaData"] = new JObject { ["SmartTipExpireDate"] = tipExpiry },
                ["XAxis"] = new JObject { ["Passed"] = Calibrated },
                ["SerialNumber"] = SerialNumber,
                ["Interlock"] = InterlockClosed ? "PASS" : "FAIL",
                ["Laser"] = LaserLevels.All(l => l > 0) ? "PASS" : "FAIL",
                ["Detector"] = Math.Abs(CcdTemperature + 10) < 1 ? "PASS" : "FAIL",
                ["LaserTemperature"] = LaserTemperature,
                ["DetectorTemperature"] = CcdTemperature,
                ["PcbTemperature"] = PcbTemperature
            };
            var json = Encoding.UTF8.GetBytes(result.ToString());
            PutFile(SyncRoot + "sst/" + (string)result["SstId"] + ".json", json);
            Audit("Software", passed ? "DIAGS_SSTPASSED" : "DIAGS_SSTFAILED", string.Empty);
            return Announce(json, true);
        }

        #endregion Firmware and factory

        #region Steppers and profiler

        private bool StepperCommand(string[] args)
        {
            if (args.Length == 0)
            {
                return Answer(Steppers[0].Describe(0));
            }

            if (Lower(args, 0) == "duo")
            {
                StepperDuo = OnOff(Lower(args, 1));
                foreach (var s in Steppers)
                {
                    s.Running = StepperDuo;
                }

                return Answer(Steppers[0].Describe(0) + "\r\n" + Steppers[1].Describe(1));
            }

            var number = int.Parse(args[0], Invariant);
            var stepper = Steppers[number];
            switch (Lower(args, 1))
            {
                case "":
                    break;
                case "on":
                case "off":
                    stepper.Running = OnOff(Lower(args, 1));
                    break;
                case "step":
                    stepper.Position += int.Parse(args[2], Invariant);
                    break;
                case "home":
                    stepper.Position = 0;
                    break;
                case "dir":
                    stepper.CounterClockwise = int.Parse(args[2], Invariant) != 0;
                    break;
                case "offset":
                    stepper.HomeOffset = int.Parse(args[2], Invariant);
                    break;
                default:
                    return false;
            }

            return Answer(stepper.Describe(number));
        }

        private bool ProfilerCommand(string arg, string[] args)
        {
            var p = Profiler;
            var sub = Lower(args, 1);
            switch (arg)
            {
                case "":
                    return Answer(string.Format(Invariant,
                        "PROFILER: {0}\r\nLASER: {1} LEVEL {2}\r\nLEVELS: {3}\r\nTHRESHOLD: {4:0.00}\r\nINT TIME: {5:0.000}\r\nREFERENCING: {6}\r\nGIMBAL: {7}\r\nGIMBAL OFFSET: {8}",
                        OnOff(p.On), OnOff(p.LaserOn), p.Level, string.Join(" ", p.Levels), p.Threshold, p.IntegrationTime, OnOff(p.Referencing),
                        p.Gimbal, p.GimbalOffset));
                case "on":
                case "off":
                    p.On = OnOff(arg);
                    break;
                case "laserpwr":
                    if (sub == "on" || sub == "off")
                    {
                        p.LaserOn = OnOff(sub);
                    }
                    else if (sub == "levels")
                    {
                        p.Levels = args.Skip(2).Select(a => int.Parse(a, Invariant)).ToArray();
                    }
                    else
                    {
                        p.Level = int.Parse(sub, Invariant);
                    }

                    break;
                case "threshold":
                    p.Threshold = Number(args[1]);
                    break;
                case "int_time":
                    p.IntegrationTime = Number(args[1]);
                    break;
                case "referencing":
                    p.Referencing = OnOff(sub);
                    break;
                case "gimbal":
                    if (sub == "home")
                    {
                        p.Gimbal = 0;
                    }
                    else if (sub == "offset")
                    {
                        if (args.Length < 3)
                        {
                            return Answer(p.GimbalOffset.ToString(Invariant));
                        }

                        p.GimbalOffset = int.Parse(args[2], Invariant);
                    }
                    else
                    {
                        p.Gimbal = int.Parse(sub, Invariant);
                    }

                    break;
                default:
                    return false;
            }

            return Answer(string.Empty);
        }

        #endregion Steppers and profiler

        #region Types

        /// <summary>
        /// What the one-wire memory of a smart tip holds.
        /// </summary>
        public class SmartTipMemory
        {
            public string PartNumber { get; set; }

            public string SerialNumber { get; set; }

            public string LotNumber { get; set; }

            public int Type { get; set; }

            public string ManufactureDate { get; set; }

            public string ExpirationDate { get; set; }

            public string Revision { get; set; }
        }

        /// <summary>
        /// A stepper motor of the sampling stage.
        /// </summary>
        public class Stepper
        {
            public int Position { get; set; }

            public bool Running { get; set; }

            public bool CounterClockwise { get; set; }

            public int HomeOffset { get; set; } = 12;

            public string Describe(int number)
            {
                return string.Format(Invariant, "STEPPER {0}\r\nPosition: {1}\r\nState: {2}\r\nDirection: {3}\r\nHome offset: {4}",
                    number, Position, Running ? "RUNNING" : "STOPPED", CounterClockwise ? "CCW" : "CW", HomeOffset);
            }
        }

        /// <summary>
        /// The line-profile correlation (profiler) settings.
        /// </summary>
        public class ProfilerState
        {
            public bool On { get; set; }

            public bool LaserOn { get; set; }

            public int Level { get; set; } = 1;

            public int[] Levels { get; set; } = { 20, 40, 60, 80, 100 };

            public double Threshold { get; set; } = 0.9;

            public double IntegrationTime { get; set; } = 0.1;

            public bool Referencing { get; set; }

            public int Gimbal { get; set; }

            public int GimbalOffset { get; set; } = 640;
        }

        private class Acquisition
        {
            public DateTime Time;
            public double IntegrationTime;
            public int Averages;
            public int Level;
            public bool AutoIntegration;
            public bool Referencing;
            public bool Calibrated;
            public bool Baselined;
            public double[] Counts;
            public double[] Dark;
        }

        private class Download
        {
            public byte[] Data;
            public bool Sha1;
        }

        /// <summary>
        /// A file coming from the program: whole, with its SHA-1 (and NUL) or its 4-byte sum, or in packets, each with
        /// its SHA-1 and NUL and answered y (next) or r (again).
        /// </summary>
        private class Upload
        {
            private readonly SimulatedSpectrometer _device;
            private readonly int _length;
            private readonly bool _sha1;
            private readonly int _packet;
            private readonly Action<byte[]> _store;
            private readonly List<byte> _data = new List<byte>();
            private readonly List<byte> _chunk = new List<byte>();

            public Upload(SimulatedSpectrometer device, int length, bool sha1, int packet, Action<byte[]> store)
            {
                _device = device;
                _length = length;
                _sha1 = sha1;
                _packet = packet;
                _store = store;
            }

            private int Expected
            {
                get
                {
                    return _packet > 0
                        ? Math.Min(_packet, _length - _data.Count) + 41
                        : _length + (_sha1 ? 41 : 4);
                }
            }

            public void Add(byte b)
            {
                _chunk.Add(b);
                if (_chunk.Count < Expected)
                {
                    return;
                }

                var size = _chunk.Count - (_sha1 ? 41 : 4);
                var data = _chunk.Take(size).ToArray();
                var valid = _sha1
                    ? string.Equals(Encoding.ASCII.GetString(_chunk.Skip(size).Take(40).ToArray()), Hash(data), StringComparison.OrdinalIgnoreCase) && _chunk[size + 40] == 0
                    : BitConverter.ToUInt32(_chunk.ToArray(), size) == Sum(data);
                _chunk.Clear();
                if (_packet == 0)
                {
                    _device._upload = null;
                    if (valid)
                    {
                        _store(data);
                        _device.Reply(string.Empty);
                    }
                    else
                    {
                        _device.Refuse("Checksum error");
                    }

                    return;
                }

                if (!valid || _device._resendNextPacket)
                {
                    _device._resendNextPacket = false;
                    _device.Resends++;
                    _device.Write(new[] { (byte)'r' });
                    return;
                }

                _data.AddRange(data);
                if (_data.Count >= _length)
                {
                    _device._upload = null;
                    _store(_data.ToArray());
                }

                _device.Write(new[] { (byte)'y' });
            }
        }

        /// <summary>
        /// A file going to the program in packets: each packet, its SHA-1 and a NUL, on y (next), again on r; n stops.
        /// </summary>
        private class PacketDownload
        {
            private readonly SimulatedSpectrometer _device;
            private readonly byte[] _data;
            private readonly int _packet;
            private int _position;
            private bool _sent;

            public PacketDownload(SimulatedSpectrometer device, byte[] data, int packet)
            {
                _device = device;
                _data = data;
                _packet = Math.Max(packet, 1);
            }

            private int ChunkLength
            {
                get { return Math.Min(_packet, _data.Length - _position); }
            }

            public void Answer(char answer)
            {
                switch (answer)
                {
                    case 'y':
                        if (_sent)
                        {
                            _position += ChunkLength;
                            if (_position >= _data.Length)
                            {
                                _device._packets = null;
                                return;
                            }
                        }

                        SendChunk();
                        break;
                    case 'r':
                        _device.Resends++;
                        SendChunk();
                        break;
                    default:
                        _device._packets = null;
                        break;
                }
            }

            private void SendChunk()
            {
                var chunk = _data.Skip(_position).Take(ChunkLength).ToArray();
                var bytes = new List<byte>(chunk);
                bytes.AddRange(Encoding.ASCII.GetBytes(Hash(chunk)));
                bytes.Add(0);
                if (_device._resendNextPacket && chunk.Length > 0)
                {
                    _device._resendNextPacket = false;
                    bytes[0] ^= 0x20;
                }

                _sent = true;
                _device.Write(bytes.ToArray());
            }
        }

        #endregion Types
    }
}
