using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Sample;
using Torratra.DataTypes.UserSettings;

namespace Torratra.Records
{
    /// <summary>
    /// Reads and writes the files the user chooses: records, spectra and text reports.
    /// </summary>
    /// <remarks>
    /// Each dialog only asks for a path and hands it to a file method, which runs without a window. A protected
    /// record file is the record as BSON, base64 and AES (<see cref="JsonTools.SerializeFileToBson{T}" />); a plain
    /// one is its JSON. Spectra are kept with their first wavenumber and one intensity per wavenumber.
    /// </remarks>
    public class RecordHandler
    {
        private const string _logger = "Torratra.Records.RecordHandler";

        private const byte _spcNewFormat = 0x4B;
        private const byte _spcFloatY = 0x80;
        private const byte _spcRamanShift = 13;
        private const int _spcHeaderLength = 512;
        private const int _spcSubheaderLength = 32;
        private const int _spcCommentOffset = 88;
        private const int _spcCommentLength = 130;

        /// <summary>
        /// 16-bit Y, several spectra, XY pairs or an X array: the SPC forms that are not read.
        /// </summary>
        private const byte _spcOtherForms = 0x01 | 0x04 | 0x40 | 0x80;

        private static readonly Dictionary<Type, string[]> _protectedKinds = new Dictionary<Type, string[]>
        {
            { typeof(Sample), new[] { RecordExtensions.Srmp } },
            { typeof(Library), new[] { RecordExtensions.Lrmp, RecordExtensions.Trmp } },
            { typeof(OperatingProcedure), new[] { RecordExtensions.Ormp } }
        };

        private static readonly string[] _spectrumKinds =
        {
            RecordExtensions.Rmn, RecordExtensions.Spc, RecordExtensions.Txt, RecordExtensions.Csv, RecordExtensions.Lib
        };

        /// <summary>
        /// What a sample export to "ALL" (a path without extension) writes.
        /// </summary>
        private static readonly string[] _allSampleKinds =
        {
            RecordExtensions.Srmp, RecordExtensions.Json, RecordExtensions.Rmn, RecordExtensions.Spc, RecordExtensions.Txt,
            RecordExtensions.Lib
        };

        private static readonly Dictionary<RecordTypes, string> _formats = new Dictionary<RecordTypes, string>
        {
            { RecordTypes.Rmn, RecordExtensions.Rmn },
            { RecordTypes.Spc, RecordExtensions.Spc },
            { RecordTypes.Ascii, RecordExtensions.Txt }
        };

        /// <summary>
        /// Gets or sets the last file the user chose, where the next dialog starts.
        /// </summary>
        public static string LastSaveFilePath { get; set; }

        /// <summary>
        /// Gets the spectra of the last <see cref="LoadRmnFile" />; empty when it could not be read.
        /// </summary>
        public List<SpectrumItem> LoadedRmn { get; private set; } = new List<SpectrumItem>();

        /// <summary>
        /// Gets or sets what <see cref="SaveFile" /> saves: a <see cref="SpectrumItem" /> or a <see cref="SpectrumGroup" />.
        /// </summary>
        public object ObjectToSave { get; set; }

        /// <summary>
        /// Gets or sets the format <see cref="SaveFile" /> saves in.
        /// </summary>
        public RecordTypes SelectedSaveFormat { get; set; }

        #region Dialogs

        /// <summary>
        /// Asks where to save a text report named after the instrument; the choice becomes <see cref="LastSaveFilePath" />.
        /// </summary>
        public ERR TextFileDialog(ERR err, string serialNumber)
        {
            return SaveDialog(err, "Text Files (*.txt)|*.txt", string.Format("{0}_{1:yyyyMMdd_HHmmss}.txt", serialNumber, DateTime.Now));
        }

        /// <summary>
        /// Asks where to save a PDF report; the choice becomes <see cref="LastSaveFilePath" />, a cancel is CANCELED.
        /// </summary>
        public ERR SaveReportDialog(ERR err, string fileName)
        {
            return SaveDialog(err, "PDF Files (*.pdf)|*.pdf", fileName);
        }

        /// <summary>
        /// Asks where to save a copy of the database; the choice becomes <see cref="LastSaveFilePath" />.
        /// </summary>
        public ERR SaveDatabaseDialog(ERR err, string fileName)
        {
            return SaveDialog(err, "Database Files (*.db)|*.db", fileName);
        }

        /// <summary>
        /// Asks where to save a support file (a zip archive); the choice becomes <see cref="LastSaveFilePath" />.
        /// </summary>
        public ERR SaveDeviceSupportDialog(ERR err, string fileName)
        {
            return SaveDialog(err, "Zip Files (*.zip)|*.zip", fileName);
        }

        /// <summary>
        /// Asks for a database to restore; empty when cancelled.
        /// </summary>
        public string OpenDatabaseDialog()
        {
            return AskOpenPaths("Database Files (*.db)|*.db", false, DataTypesStrings.Import).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// Asks for spectrum files; empty when cancelled.
        /// </summary>
        public List<string> OpenFileDialog(bool multiselect)
        {
            return AskOpenPaths("Spectral Files (*.rmn;*.spc;*.txt;*.csv;*.lib)|*.rmn;*.spc;*.txt;*.csv;*.lib|All Files (*.*)|*.*",
                multiselect, DataTypesStrings.Import);
        }

        /// <summary>
        /// Asks for a directory with the shell's folder dialog; null when cancelled.
        /// </summary>
        public static string ChooseDirectoryDialog()
        {
            return OnUiThread(() =>
            {
                var displayName = Marshal.AllocCoTaskMem(_maxPath * sizeof(char));
                try
                {
                    var info = new BrowseInfo
                    {
                        Owner = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle,
                        DisplayName = displayName,
                        Flags = _bifReturnOnlyFsDirs | _bifNewDialogStyle
                    };
                    var idList = SHBrowseForFolder(ref info);
                    var path = new StringBuilder(_maxPath);
                    var chosen = idList != IntPtr.Zero && SHGetPathFromIDList(idList, path);
                    Marshal.FreeCoTaskMem(idList);
                    return chosen ? path.ToString() : null;
                }
                finally
                {
                    Marshal.FreeCoTaskMem(displayName);
                }
            });
        }

        /// <summary>
        /// Asks where to export a record and writes it there (see <see cref="Export{T}(T, string, bool)" />).
        /// </summary>
        /// <returns>null when cancelled, otherwise whether it was written.</returns>
        public bool? Export<T>(T item, bool compliance, string defaultName, string filter)
        {
            var path = AskSavePath(filter, defaultName, DataTypesStrings.Export);
            return path == null ? (bool?)null : !Export(item, path, compliance).IsAnError;
        }

        /// <summary>
        /// Asks for record files and reads them (see <see cref="ImportList{T}(IEnumerable{string}, bool)" />).
        /// </summary>
        /// <returns>The records, and null when cancelled, false when a file was not of the kind, otherwise true.</returns>
        public Tuple<List<T>, bool?> ImportList<T>(bool compliance, string filter)
        {
            var paths = AskOpenPaths(filter, true, DataTypesStrings.Import);
            var items = paths.Any() ? ImportList<T>(paths, compliance) : new List<T>();
            return Tuple.Create(items ?? new List<T>(), paths.Any() ? items != null : (bool?)null);
        }

        /// <summary>
        /// Asks for .rmn files and reads each spectrum as a sample; empty when cancelled or unreadable.
        /// </summary>
        public List<Sample> ImportRmnAsSample()
        {
            var paths = AskOpenPaths("RMN File (.rmn)|*.rmn", true, DataTypesStrings.Import);
            return ImportList<Sample>(paths, false) ?? new List<Sample>();
        }

        /// <summary>
        /// Asks where to export a sample's spectrum and writes it there (see <see cref="SaveRmnFile" />).
        /// </summary>
        /// <returns>false when it could not be written; a cancel is not a failure.</returns>
        public bool ExportSample(Sample sample)
        {
            var path = AskSavePath("RMN File (.rmn)|*.rmn|SPC File (.spc)|*.spc|ASCII File (.txt)|*.txt",
                string.Format("{0}_Sample_{1:MM-dd-yyyy_hh-mm-ss}", sample.Name, DateTime.Now), DataTypesStrings.Export);
            return path == null || !SaveRmnFile(new ERR(false), path, new List<SpectrumItem> { sample.ToSpectrumItem() }).IsAnError;
        }

        /// <summary>
        /// Saves <see cref="ObjectToSave" /> in <see cref="SelectedSaveFormat" />, where the user chooses or at
        /// <see cref="LastSaveFilePath" />, with the format's extension.
        /// </summary>
        public async Task<ERR> SaveFile(ERR err, bool askPath)
        {
            var extension = _formats[SelectedSaveFormat];
            var path = askPath
                ? AskSavePath(string.Format("{0} File (*{1})|*{1}", SelectedSaveFormat.ToString().ToUpper(), extension),
                    Path.GetFileNameWithoutExtension(LastSaveFilePath), DataTypesStrings.Save)
                : LastSaveFilePath;
            if (path == null)
            {
                err.SetError(ErrorCodeEnum.CANCELED);
                return err;
            }

            var spectra = ObjectToSave is SpectrumGroup group ? group.Spectra.ToList() : new List<SpectrumItem> { (SpectrumItem)ObjectToSave };
            return await Task.Run(() => SaveRmnFile(err, Path.ChangeExtension(path, extension), spectra));
        }

        /// <summary>
        /// Asks for a command script and reads it (see <see cref="ReadCommandScript" />); empty when cancelled.
        /// </summary>
        public Tuple<List<string>, List<float>> LoadCommandScript(string filter)
        {
            var path = AskOpenPaths(filter, false, DataTypesStrings.Import).FirstOrDefault();
            return path == null ? Tuple.Create(new List<string>(), new List<float>()) : ReadCommandScript(path);
        }

        private static ERR SaveDialog(ERR err, string filter, string fileName)
        {
            if (AskSavePath(filter, fileName, DataTypesStrings.Save) == null)
            {
                err.SetError(ErrorCodeEnum.CANCELED);
            }

            return err;
        }

        /// <summary>
        /// Asks where to save; the choice becomes <see cref="LastSaveFilePath" />. Null when cancelled.
        /// </summary>
        private static string AskSavePath(string filter, string fileName, string title)
        {
            return OnUiThread(() =>
            {
                var dialog = new SaveFileDialog
                {
                    Filter = filter,
                    Title = title,
                    FileName = fileName,
                    InitialDirectory = Path.GetDirectoryName(LastSaveFilePath),
                    AddExtension = true,
                    OverwritePrompt = true
                };
                if (dialog.ShowDialog() != true)
                {
                    return null;
                }

                LastSaveFilePath = dialog.FileName;
                return dialog.FileName;
            });
        }

        /// <summary>
        /// Asks for files to open; the first becomes <see cref="LastSaveFilePath" />. Empty when cancelled.
        /// </summary>
        private static List<string> AskOpenPaths(string filter, bool multiselect, string title)
        {
            return OnUiThread(() =>
            {
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = filter,
                    Title = title,
                    Multiselect = multiselect,
                    InitialDirectory = Path.GetDirectoryName(LastSaveFilePath)
                };
                if (dialog.ShowDialog() != true)
                {
                    return new List<string>();
                }

                LastSaveFilePath = dialog.FileName;
                return dialog.FileNames.ToList();
            });
        }

        /// <summary>
        /// Shows a dialog on the UI thread: through the application's dispatcher when called from another thread.
        /// </summary>
        private static T OnUiThread<T>(Func<T> dialog)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            return dispatcher == null || dispatcher.CheckAccess() ? dialog() : dispatcher.Invoke(dialog);
        }

        #endregion

        #region Records

        /// <summary>
        /// Writes a record in the kind its extension names: the protected kind of its type (.srmp, .lrmp or .trmp,
        /// .ormp) or .json; a sample also as a spectrum file (.rmn, .spc, .txt, .csv, .lib), or without extension as
        /// every sample kind. In compliance mode a record is not written as plain JSON.
        /// </summary>
        public ERR Export<T>(T item, string path, bool compliance = false)
        {
            var err = new ERR(false);
            try
            {
                var extension = Path.GetExtension(path).ToLowerInvariant();
                if (_protectedKinds[typeof(T)].Contains(extension))
                {
                    err.IsAnError = !JsonTools.SerializeFileToBson(item, path);
                }
                else if (extension == RecordExtensions.Json && !compliance)
                {
                    err.IsAnError = !JsonTools.SerializeFile(item, path);
                }
                else if (item is Sample sample && _spectrumKinds.Contains(extension))
                {
                    err = SaveRmnFile(err, path, new List<SpectrumItem> { sample.ToSpectrumItem() });
                }
                else if (item is Sample && extension.Length == 0)
                {
                    err.IsAnError = _allSampleKinds.Where(x => !compliance || x != RecordExtensions.Json)
                        .Count(x => Export(item, path + x, compliance).IsAnError) > 0;
                }
                else
                {
                    err.SetError(ErrorCodeEnum.BadFilePath, string.Format("A {0} is not written to {1}", typeof(T).Name, path));
                }
            }
            catch (Exception ex)
            {
                err.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Reads records from files of the kinds <see cref="Export{T}(T, string, bool)" /> writes; a library also from the
        /// instrument's .lrm, a sample also from each spectrum of an .lrm library. In compliance mode only protected
        /// files are read.
        /// </summary>
        /// <returns>The records, or null when a file is not of the kind or cannot be read.</returns>
        public List<T> ImportList<T>(IEnumerable<string> paths, bool compliance)
        {
            var items = new List<T>();
            try
            {
                foreach (var path in paths)
                {
                    var read = Import<T>(path, compliance);
                    if (read == null)
                    {
                        SystemLogger.Error(_logger, string.Format("{0} is not a {1} file", path, typeof(T).Name));
                        return null;
                    }

                    items.AddRange(read);
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
                items = null;
            }

            return items;
        }

        private List<T> Import<T>(string path, bool compliance)
        {
            var extension = Path.GetExtension(path).ToLowerInvariant();
            if (_protectedKinds[typeof(T)].Contains(extension))
            {
                return One(JsonTools.DeserializeFileFromBson<T>(path));
            }

            if (compliance)
            {
                return null;
            }

            if (extension == RecordExtensions.Json)
            {
                return One(JsonTools.DeserializeFile<T>(path));
            }

            if (typeof(T) == typeof(Library) && extension == RecordExtensions.Lrm)
            {
                return One((T)(object)new Library(File.ReadAllBytes(path)));
            }

            if (typeof(T) == typeof(Sample) && (_spectrumKinds.Contains(extension) || extension == RecordExtensions.Lrm))
            {
                return LoadSpectra(path).Select(x => (T)(object)x.ToSample()).ToList();
            }

            return null;
        }

        private static List<T> One<T>(T item)
        {
            return item == null ? null : new List<T> { item };
        }

        #endregion

        #region Spectra

        /// <summary>
        /// Reads the spectra of an .rmn file into <see cref="LoadedRmn" />.
        /// </summary>
        public void LoadRmnFile(string path)
        {
            try
            {
                LoadedRmn = LoadSpectra(path);
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
                LoadedRmn = new List<SpectrumItem>();
            }
        }

        /// <summary>
        /// Writes spectra in the format the extension names: .spc (one spectrum), .txt, .csv and .lib tables, and
        /// otherwise the .rmn spectrum list.
        /// </summary>
        public ERR SaveRmnFile(ERR err, string path, List<SpectrumItem> spectra)
        {
            try
            {
                if (spectra.Contains(null))
                {
                    err.SetError(ErrorCodeEnum.BadData, string.Format("A spectrum is not written to {0}", path));
                    return err;
                }

                switch (Path.GetExtension(path).ToLowerInvariant())
                {
                    case RecordExtensions.Spc:
                        File.WriteAllBytes(path, SpcBytes(spectra.Single()));
                        break;
                    case RecordExtensions.Txt:
                        WriteTable(path, spectra, '\t', false);
                        break;
                    case RecordExtensions.Csv:
                        WriteTable(path, spectra, ',', false);
                        break;
                    case RecordExtensions.Lib:
                        WriteTable(path, spectra, '\t', true);
                        break;
                    default:
                        File.WriteAllText(path, JsonConvert.SerializeObject(spectra, JsonTools.SpectrumItemSerializerSettings()));
                        break;
                }
            }
            catch (Exception ex)
            {
                err.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Reads the spectra of a file by its extension; each gets the file as its path.
        /// </summary>
        private static List<SpectrumItem> LoadSpectra(string path)
        {
            List<SpectrumItem> spectra;
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case RecordExtensions.Spc:
                    spectra = new List<SpectrumItem> { ReadSpc(path) };
                    break;
                case RecordExtensions.Txt:
                case RecordExtensions.Csv:
                case RecordExtensions.Lib:
                    spectra = ReadTable(path);
                    break;
                case RecordExtensions.Lrm:
                    spectra = new Library(File.ReadAllBytes(path)).Samples.Select(x => x.LibSampleToSpectrum(null)).ToList();
                    spectra.ForEach(x => x.AcquireDateTime = File.GetLastWriteTimeUtc(path));
                    break;
                default:
                    spectra = JsonConvert.DeserializeObject<List<SpectrumItem>>(File.ReadAllText(path));
                    break;
            }

            spectra.ForEach(x => x.Path = path);
            return spectra;
        }

        /// <summary>
        /// Writes a wavenumber column and one intensity column per spectrum; with a header row of the names.
        /// </summary>
        private static void WriteTable(string path, List<SpectrumItem> spectra, char separator, bool header)
        {
            var text = new StringBuilder();
            if (header)
            {
                text.AppendLine(string.Join(separator.ToString(), new[] { "Wavenumber" }.Concat(spectra.Select(x => x.Name))));
            }

            var last = spectra.Max(x => x.FirstWavenumber + x.Intensities.Count - 1);
            for (var wavenumber = spectra.Min(x => x.FirstWavenumber); wavenumber <= last; wavenumber++)
            {
                text.Append(wavenumber.ToString(CultureInfo.InvariantCulture));
                foreach (var spectrum in spectra)
                {
                    var i = wavenumber - spectrum.FirstWavenumber;
                    text.Append(separator).Append(i >= 0 && i < spectrum.Intensities.Count
                        ? spectrum.Intensities[i].ToString("R", CultureInfo.InvariantCulture)
                        : string.Empty);
                }

                text.AppendLine();
            }

            File.WriteAllText(path, text.ToString());
        }

        /// <summary>
        /// Reads a table of a wavenumber column and intensity columns separated by tabs, commas, semicolons or spaces;
        /// leading lines that do not start with a number are a header, the last of them names the columns.
        /// </summary>
        private static List<SpectrumItem> ReadTable(string path)
        {
            var lines = File.ReadAllLines(path).Where(x => x.Trim().Length > 0).ToList();
            var separator = new[] { '\t', ',', ';' }.FirstOrDefault(x => lines.Last().Contains(x));
            Func<string, string[]> cells = line => separator == default(char)
                ? line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                : line.Split(separator).Select(x => x.Trim()).ToArray();
            Func<string, bool> isNumber = cell => double.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

            var header = lines.TakeWhile(x => !isNumber(cells(x).FirstOrDefault())).ToList();
            var names = header.Any() ? cells(header.Last()) : new string[0];
            var rows = lines.Skip(header.Count).Select(cells).ToList();

            var spectra = new List<SpectrumItem>();
            for (var column = 1; column < rows.Max(x => x.Length); column++)
            {
                var points = rows.Where(x => x.Length > column && x[column].Length > 0).ToList();
                spectra.Add(ToSpectrum(column < names.Length ? names[column] : Path.GetFileNameWithoutExtension(path), path,
                    points.Select(x => double.Parse(x[0], NumberStyles.Float, CultureInfo.InvariantCulture)).ToList(),
                    points.Select(x => double.Parse(x[column], NumberStyles.Float, CultureInfo.InvariantCulture)).ToList()));
            }

            return spectra;
        }

        /// <summary>
        /// Writes a spectrum as a Galactic SPC file: new format (0x4B), one spectrum, evenly spaced Raman shift X from
        /// the first to the last wavenumber, float Y; the name is the memo.
        /// </summary>
        private static byte[] SpcBytes(SpectrumItem spectrum)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((byte)0);
                writer.Write(_spcNewFormat);
                writer.Write((byte)0);
                writer.Write(_spcFloatY);
                writer.Write(spectrum.Intensities.Count);
                writer.Write((double)spectrum.FirstWavenumber);
                writer.Write((double)(spectrum.FirstWavenumber + spectrum.Intensities.Count - 1));
                writer.Write(1);
                writer.Write(_spcRamanShift);

                stream.Position = _spcCommentOffset;
                writer.Write(Encoding.ASCII.GetBytes(spectrum.Name ?? string.Empty).Take(_spcCommentLength - 1).ToArray());

                stream.SetLength(_spcHeaderLength);
                stream.Position = _spcHeaderLength + 1;
                writer.Write(_spcFloatY);
                stream.SetLength(_spcHeaderLength + _spcSubheaderLength);
                stream.Position = _spcHeaderLength + _spcSubheaderLength;
                spectrum.Intensities.ForEach(writer.Write);

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads a Galactic SPC file of one evenly spaced spectrum in the new format, with float or scaled 32-bit Y.
        /// </summary>
        private static SpectrumItem ReadSpc(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                var flags = reader.ReadByte();
                if (reader.ReadByte() != _spcNewFormat || (flags & _spcOtherForms) != 0)
                {
                    throw new InvalidDataException(path + " is not a single evenly spaced SPC spectrum in the new format.");
                }

                reader.ReadByte();
                var exponent = reader.ReadByte();
                var count = reader.ReadInt32();
                var first = reader.ReadDouble();
                var last = reader.ReadDouble();

                reader.BaseStream.Position = _spcCommentOffset;
                var name = Encoding.ASCII.GetString(reader.ReadBytes(_spcCommentLength).TakeWhile(x => x != 0).ToArray()).Trim();

                reader.BaseStream.Position = _spcHeaderLength + _spcSubheaderLength;
                var x = new List<double>();
                var y = new List<double>();
                for (var i = 0; i < count; i++)
                {
                    x.Add(first + (last - first) * i / (count - 1));
                    y.Add(exponent == _spcFloatY ? reader.ReadSingle() : reader.ReadInt32() * Math.Pow(2, (sbyte)exponent - 32));
                }

                return ToSpectrum(name.Length > 0 ? name : Path.GetFileNameWithoutExtension(path), path, x, y);
            }
        }

        /// <summary>
        /// Makes a spectrum of points, linearly interpolated to one intensity per whole wavenumber.
        /// </summary>
        private static SpectrumItem ToSpectrum(string name, string path, List<double> x, List<double> y)
        {
            if (x.First() > x.Last())
            {
                x.Reverse();
                y.Reverse();
            }

            var first = (int)Math.Ceiling(x.First());
            var intensities = new List<float>();
            for (int wavenumber = first, j = 0; wavenumber <= x.Last(); wavenumber++)
            {
                while (j < x.Count - 2 && x[j + 1] <= wavenumber)
                {
                    j++;
                }

                intensities.Add((float)(wavenumber <= x[j] ? y[j]
                    : wavenumber >= x[j + 1] ? y[j + 1]
                    : y[j] + (y[j + 1] - y[j]) * (wavenumber - x[j]) / (x[j + 1] - x[j])));
            }

            return new SpectrumItem
            {
                Name = name,
                Path = path,
                FirstWavenumber = first,
                Intensities = intensities,
                AcquireDateTime = File.GetLastWriteTimeUtc(path)
            };
        }

        #endregion

        #region Files

        /// <summary>
        /// Gets the postfix of the next single auto-saved file: past every file in the save directory named by the
        /// prefix and a number, in the file type's extensions, and not below the settings' postfix.
        /// </summary>
        public Task<int> GetAutoSaveSingleFileCount(AutoSaveSettings settings)
        {
            return Task.Run(() =>
            {
                var extensions = Enum.TryParse(settings.FileType, true, out RecordTypes type)
                    ? new[] { _formats[type] }
                    : _formats.Values.ToArray();
                var name = new Regex("^" + Regex.Escape(settings.Prefix ?? string.Empty) + @"(\d{1,9})$");
                var next = settings.Postfix;
                if (Directory.Exists(settings.SaveDirectory))
                {
                    foreach (var file in Directory.GetFiles(settings.SaveDirectory)
                                 .Where(x => extensions.Contains(Path.GetExtension(x).ToLowerInvariant())))
                    {
                        var match = name.Match(Path.GetFileNameWithoutExtension(file));
                        if (match.Success)
                        {
                            next = Math.Max(next, int.Parse(match.Groups[1].Value) + 1);
                        }
                    }
                }

                return next;
            });
        }

        /// <summary>
        /// Reads a command script: a .txt has a command per line; a .json, or a protected .bson
        /// (<see cref="JsonTools.SerializeFileToBson{T}" />), holds the commands and their timeouts in seconds as
        /// Item1 and Item2. Empty when it cannot be read.
        /// </summary>
        public Tuple<List<string>, List<float>> ReadCommandScript(string path)
        {
            Tuple<List<string>, List<float>> script = null;
            try
            {
                switch (Path.GetExtension(path).ToLowerInvariant())
                {
                    case ".bson":
                        script = JsonTools.DeserializeFileFromBson<Tuple<List<string>, List<float>>>(path);
                        break;
                    case RecordExtensions.Json:
                        script = JsonTools.DeserializeFile<Tuple<List<string>, List<float>>>(path);
                        break;
                    default:
                        script = Tuple.Create(File.ReadAllLines(path).Select(x => x.Trim()).Where(x => x.Length > 0).ToList(), new List<float>());
                        break;
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return script ?? Tuple.Create(new List<string>(), new List<float>());
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public bool TextFileSave(string path, string text)
        {
            var saved = false;
            try
            {
                File.WriteAllText(path, text);
                saved = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return saved;
        }

        #endregion

        #region Shell folder dialog

        private const int _maxPath = 260;
        private const uint _bifReturnOnlyFsDirs = 0x0001;
        private const uint _bifNewDialogStyle = 0x0040;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct BrowseInfo
        {
            public IntPtr Owner;
            public IntPtr Root;
            public IntPtr DisplayName;
            public string Title;
            public uint Flags;
            public IntPtr Callback;
            public IntPtr Parameter;
            public int Image;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHBrowseForFolder(ref BrowseInfo info);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SHGetPathFromIDList(IntPtr idList, StringBuilder path);

        #endregion
    }
}
