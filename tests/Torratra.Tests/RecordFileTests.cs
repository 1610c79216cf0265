/*
 * Exercises RecordHandler's file handling without its dialogs, inside a temporary folder made for
 * each test instance and deleted with everything in it on Dispose. It covers protected and plain
 * JSON records, spectrum formats (SPC, text, CSV, lib, rmn and instrument library bytes), writing
 * in each format, refusal of the wrong kind or corrupt files, the next auto-save number and
 * reading command scripts. Records are compared as UTC JSON, so a record equals its read-back copy
 * when every serialised field survives. SPC input is built byte by byte by Spc, so each header
 * case can be set up exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Sample;
using Torratra.DataTypes.Signatures;
using Torratra.DataTypes.UserSettings;
using Torratra.Records;
using Xunit;

namespace Torratra.Tests
{
    /// <summary>
    /// The record and spectrum files of RecordHandler, without its dialogs, in a temporary folder.
    /// </summary>
    public sealed class RecordFileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly RecordHandler _handler = new RecordHandler();

        public RecordFileTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string InFolder(string name)
        {
            return Path.Combine(_folder, name);
        }

        /// <summary>
        /// The record as JSON with every time in UTC: a protected file gives its times back as local times.
        /// </summary>
        private static string Json(object record)
        {
            return JsonConvert.SerializeObject(record, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc });
        }

        private static Sample NewSample()
        {
            var sample = new SpectrumItem
            {
                Name = "Tablet",
                SampleId = Guid.NewGuid().ToString(),
                SerialNum = "M3-0042",
                FirstWavenumber = 176,
                Intensities = new List<float> { 10.25f, 20.5f, 30.75f, 0.125f },
                IntTime = 250,
                AcquireDateTime = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc),
                LastCalDateTime = new DateTime(2024, 4, 1, 8, 0, 0, DateTimeKind.Utc),
            }.ToSample();
            // The signature is added so that the round trips also cover signatures and their hash
            // bytes.
            sample.LevelOneSignatures.Add(new BaseSignature
            {
                SignatureId = Guid.NewGuid(), Level = 1, Created = 1714550400, UserName = "jdoe", Reason = "Reviewed",
                SignedHashValue = new byte[] { 1, 2, 3 }
            });
            return sample;
        }

        private static Library NewLibrary(string name)
        {
            var library = new Library { Name = name, Version = 2, Description = "solvents", TrainingSetModel = "<model />" };
            library.Samples.Add(new LibrarySample(new LibrarySampleDevice { Name = "Acetone", FirstWavenumber = 200, IntensitiesCount = 3 },
                new List<float> { 1.5f, 2.5f, 3.5f }, 0));
            library.LevelTwoSignatures.Add(new BaseSignature { SignatureId = Guid.NewGuid(), Level = 2, UserName = "admin" });
            return library;
        }

        /// <summary>
        /// Writes an SPC file as the Galactic layout describes it: a 512-byte header, a 32-byte subheader, then Y.
        /// </summary>
        private static byte[] Spc(byte flags, byte version, byte exponent, double first, double last, string memo, Array y)
        {
            // The 512-byte header and 32-byte subheader together take 544 bytes. The Y data
            // follows in the layout of the array given (float or int).
            var header = new byte[544];
            header[0] = flags;
            header[1] = version;
            header[3] = exponent;
            // Only the fields needed here are set. The point count goes at 4, first and last X as
            // doubles at 8 and 16, the memo as ASCII from 88, and the exponent again at 513 in the
            // subheader.
            BitConverter.GetBytes(y.Length).CopyTo(header, 4);
            BitConverter.GetBytes(first).CopyTo(header, 8);
            BitConverter.GetBytes(last).CopyTo(header, 16);
            BitConverter.GetBytes(1).CopyTo(header, 24);
            header[28] = 13;
            Encoding.ASCII.GetBytes(memo).CopyTo(header, 88);
            header[513] = exponent;

            var data = new byte[Buffer.ByteLength(y)];
            Buffer.BlockCopy(y, 0, data, 0, data.Length);
            return header.Concat(data).ToArray();
        }

        [Fact]
        public void RecordsExportAndImportBackEqualProtectedAndPlain()
        {
            var sample = NewSample();
            var library = NewLibrary("Solvents");
            var trainingSet = NewLibrary("Lactose model");
            var op = new OperatingProcedure { Name = "Lactose", PrimaryModel = new Model(new Pearson("Pearson", 0.9, 2, new Region(500f, 1800f))) };

            void RoundTrip<T>(T record, string name)
            {
                // Every name except .json is written and read protected. The JSON of the copy read
                // back must equal that of the record.
                var protect = !name.EndsWith(".json");
                Assert.False(_handler.Export(record, InFolder(name), protect).IsAnError, name);
                Assert.Equal(Json(record), Json(_handler.ImportList<T>(new[] { InFolder(name) }, protect).Single()));
            }

            RoundTrip(sample, "sample.srmp");
            RoundTrip(sample, "sample.json");
            RoundTrip(library, "library.lrmp");
            RoundTrip(library, "library.json");
            RoundTrip(trainingSet, "set.trmp");
            RoundTrip(op, "op.ormp");
            RoundTrip(op, "op.json");

            // A protected file must not hold the sample name as plain text.
            Assert.DoesNotContain("Tablet", Encoding.UTF8.GetString(File.ReadAllBytes(InFolder("sample.srmp"))));
            // A .lrmp library and a .trmp training set read together as libraries, in the order of
            // the paths.
            var both = _handler.ImportList<Library>(new[] { InFolder("library.lrmp"), InFolder("set.trmp") }, true);
            Assert.Equal(new[] { "Solvents", "Lactose model" }, both.Select(x => x.Name));

            // The instrument bytes are read back unprotected and must keep the library Id and its
            // one sample.
            File.WriteAllBytes(InFolder("instrument.lrm"), library.BuildInstrument());
            var fromInstrument = _handler.ImportList<Library>(new[] { InFolder("instrument.lrm") }, false).Single();
            Assert.Equal((library.Id, "Acetone"), (fromInstrument.Id, fromInstrument.Samples.Single().Name));
        }

        [Fact]
        public void SpectrumFilesOfEachKindAreReadAsSamples()
        {
            File.WriteAllBytes(InFolder("float.spc"), Spc(0, 0x4B, 0x80, 400, 403, "Aspirin", new[] { 1.5f, 2.5f, 3.5f, 4.5f }));
            File.WriteAllBytes(InFolder("scaled.spc"), Spc(0, 0x4B, 16, 1000, 997, "", new[] { 65536, 131072, 196608, 262144 }));
            File.WriteAllBytes(InFolder("half.spc"), Spc(0, 0x4B, 0x80, 400, 401.5, "Half", new[] { 10f, 15f, 20f, 25f }));
            File.WriteAllText(InFolder("water.txt"), "200\t1.5\r\n201\t2.25\r\n202\t3\r\n");
            File.WriteAllText(InFolder("spaced.txt"), "  300   7\r\n  301   8\r\n");
            File.WriteAllText(InFolder("ethanol.csv"), "Wavenumber,Ethanol\n880,100.5\n881,200.5\n");
            File.WriteAllText(InFolder("group.lib"), "Wavenumber\tA\tB\n500\t1\t\n501\t2\t5\n502\t3\t6\n");
            File.WriteAllText(InFolder("records.rmn"), JsonConvert.SerializeObject(new List<SpectrumItem>
            {
                new SpectrumItem { Name = "First", FirstWavenumber = 150, Intensities = new List<float> { 1, 2 }, AcquireDateTime = DateTime.UtcNow },
                new SpectrumItem { Name = "Second", FirstWavenumber = 151, Intensities = new List<float> { 3 }, AcquireDateTime = DateTime.UtcNow }
            }));
            File.WriteAllBytes(InFolder("library.lrm"), NewLibrary("Solvents").BuildInstrument());

            // Each file reads as a list of (name, first wavenumber, intensities), one entry per
            // spectrum in the file.
            Func<string, List<Tuple<string, int, float[]>>> read = name => _handler.ImportList<Sample>(new[] { InFolder(name) }, false)
                .Select(x => Tuple.Create(x.Name, x.FirstWavenumber, x.Intensities.ToArray())).ToList();

            // With exponent 0x80 the floats are read as they are, and the memo becomes the name.
            Assert.Equal(new[] { Tuple.Create("Aspirin", 400, new[] { 1.5f, 2.5f, 3.5f, 4.5f }) }, read("float.spc"));
            // With exponent 16 each integer is expected divided by 65536, giving 1, 2, 3, 4. First
            // X (1000) is above last X (997), so the points are reversed to start at 997, giving
            // 4, 3, 2, 1. The empty memo leaves the file name as the name.
            Assert.Equal(new[] { Tuple.Create("scaled", 997, new[] { 4f, 3f, 2f, 1f }) }, read("scaled.spc"));
            // Four points from 400 to 401.5 are 0.5 apart, and only those at whole wavenumbers 400
            // and 401 are kept, giving 10 and 20.
            Assert.Equal(new[] { Tuple.Create("Half", 400, new[] { 10f, 20f }) }, read("half.spc"));
            Assert.Equal(new[] { Tuple.Create("water", 200, new[] { 1.5f, 2.25f, 3f }) }, read("water.txt"));
            Assert.Equal(new[] { Tuple.Create("spaced", 300, new[] { 7f, 8f }) }, read("spaced.txt"));
            Assert.Equal(new[] { Tuple.Create("Ethanol", 880, new[] { 100.5f, 200.5f }) }, read("ethanol.csv"));
            // Column B is blank at 500, so B starts at 501 with only two values.
            Assert.Equal(new[] { Tuple.Create("A", 500, new[] { 1f, 2f, 3f }), Tuple.Create("B", 501, new[] { 5f, 6f }) }, read("group.lib"));
            Assert.Equal(new[] { Tuple.Create("First", 150, new[] { 1f, 2f }), Tuple.Create("Second", 151, new[] { 3f }) }, read("records.rmn"));
            Assert.Equal(new[] { Tuple.Create("Acetone", 200, new[] { 1.5f, 2.5f, 3.5f }) }, read("library.lrm"));

            // Besides the samples, LoadRmnFile keeps each item with the path it was loaded from.
            _handler.LoadRmnFile(InFolder("records.rmn"));
            Assert.Equal(new[] { "First", "Second" }, _handler.LoadedRmn.Select(x => x.Name));
            Assert.Equal(InFolder("records.rmn"), _handler.LoadedRmn[0].Path);
        }

        [Fact]
        public async Task SpectraAreWrittenInEachFormatAndReadBack()
        {
            var sample = NewSample();
            // Each format must keep the intensities, first wavenumber 176 and the name "Tablet".
            // For .txt this name is also the file name.
            foreach (var kind in new[] { ".rmn", ".spc", ".txt", ".csv", ".lib" })
            {
                Assert.False(_handler.Export(sample, InFolder("Tablet" + kind)).IsAnError, kind);
                var read = _handler.ImportList<Sample>(new[] { InFolder("Tablet" + kind) }, false).Single();
                Assert.Equal(sample.Intensities, read.Intensities);
                Assert.Equal(176, read.FirstWavenumber);
                Assert.Equal("Tablet", read.Name);
            }

            // A path with no extension writes six files, one in each format, protected .srmp
            // included.
            Assert.False(_handler.Export(sample, InFolder("all")).IsAnError);
            Assert.Equal(new[] { "all.json", "all.lib", "all.rmn", "all.spc", "all.srmp", "all.txt" },
                Directory.GetFiles(_folder, "all.*").Select(Path.GetFileName).OrderBy(x => x));

            var group = new SpectrumGroup(1, "Group", InFolder("group.rmn"), true, true);
            group.AddChild(new SpectrumItem { Name = "One", FirstWavenumber = 100, Intensities = new List<float> { 1, 2, 3 } });
            group.AddChild(new SpectrumItem { Name = "Two", FirstWavenumber = 101, Intensities = new List<float> { 4, 5, 6 } });
            // The save path points at a .txt name while the format is Rmn. The group is then read
            // back from group.rmn, the path it was built with.
            RecordHandler.LastSaveFilePath = InFolder("group.txt");
            var saved = await new RecordHandler { ObjectToSave = group, SelectedSaveFormat = RecordTypes.Rmn }.SaveFile(new ERR(false), false);
            Assert.False(saved.IsAnError);
            _handler.LoadRmnFile(InFolder("group.rmn"));
            Assert.Equal(new[] { "One", "Two" }, _handler.LoadedRmn.Select(x => x.Name));

            // Saving the group as .lib writes a header of Wavenumber and one column per spectrum
            // name. Each spectrum read back keeps its own first wavenumber, 100 and 101.
            Assert.False(_handler.SaveRmnFile(new ERR(false), InFolder("group.lib"), group.Spectra.ToList()).IsAnError);
            Assert.Equal("Wavenumber\tOne\tTwo", File.ReadLines(InFolder("group.lib")).First());
            Assert.Equal(new[] { 100, 101 }, _handler.ImportList<Sample>(new[] { InFolder("group.lib") }, false).Select(x => x.FirstWavenumber));
        }

        [Fact]
        public void FilesOfTheWrongKindOrCorruptAreRefused()
        {
            var op = new OperatingProcedure { Name = "Lactose" };
            Assert.False(_handler.Export(op, InFolder("op.ormp")).IsAnError);
            Assert.False(_handler.Export(op, InFolder("op.json")).IsAnError);
            Assert.False(_handler.Export(NewSample(), InFolder("sample.json")).IsAnError);

            // Each of these imports must give null rather than a partial list. An ormp file is
            // read as a library, a plain .json is read with protection on, and in the last case
            // one of the two files is of the wrong kind.
            Assert.Null(_handler.ImportList<Library>(new[] { InFolder("op.ormp") }, false));
            Assert.Null(_handler.ImportList<OperatingProcedure>(new[] { InFolder("op.json") }, true));
            Assert.Null(_handler.ImportList<Sample>(new[] { InFolder("sample.json"), InFolder("op.ormp") }, false));

            var corrupt = File.ReadAllBytes(InFolder("op.ormp"));
            // Flipping every bit of the middle byte must make the protected file fail to read.
            corrupt[corrupt.Length / 2] ^= 0xFF;
            File.WriteAllBytes(InFolder("corrupt.ormp"), corrupt);
            Assert.Null(_handler.ImportList<OperatingProcedure>(new[] { InFolder("corrupt.ormp") }, true));

            // One SPC has a version byte other than 0x4B, and one has flags byte 0x04 set. With
            // the text that isn't JSON and the four-byte instrument file, each of these must be
            // refused as a sample.
            File.WriteAllBytes(InFolder("old.spc"), Spc(0, 0x4D, 0x80, 400, 401, "", new[] { 1f, 2f }));
            File.WriteAllBytes(InFolder("multi.spc"), Spc(0x04, 0x4B, 0x80, 400, 401, "", new[] { 1f, 2f }));
            File.WriteAllText(InFolder("broken.rmn"), "{ not json");
            File.WriteAllBytes(InFolder("broken.lrm"), new byte[] { 1, 0, 0, 0 });
            foreach (var name in new[] { "old.spc", "multi.spc", "broken.rmn", "broken.lrm" })
            {
                Assert.Null(_handler.ImportList<Sample>(new[] { InFolder(name) }, false));
            }

            _handler.LoadRmnFile(InFolder("broken.rmn"));
            Assert.Empty(_handler.LoadedRmn);

            // Export fails for a procedure to .txt, for a .json name with protection on, for a
            // sample with no intensities, and for two spectra saved to one .spc.
            Assert.True(_handler.Export(op, InFolder("op.txt")).IsAnError);
            Assert.True(_handler.Export(op, InFolder("plain.json"), true).IsAnError);
            Assert.True(_handler.Export(new Sample { Name = "Bare" }, InFolder("bare.rmn")).IsAnError);
            Assert.True(_handler.SaveRmnFile(new ERR(false), InFolder("two.spc"), new List<SpectrumItem> { new SpectrumItem(), new SpectrumItem() }).IsAnError);
        }

        [Fact]
        public async Task AutoSaveContinuesPastTheNumberedFilesOfItsType()
        {
            // Only names with the prefix "Scan" followed by digits count. Other0099 and Scan00x1
            // are skipped.
            foreach (var name in new[] { "Scan0007.rmn", "Scan0012.spc", "Scan0040.txt", "Other0099.rmn", "Scan00x1.rmn" })
            {
                File.WriteAllText(InFolder(name), string.Empty);
            }

            var postfix = 3;
            var directory = _folder;
            Func<string, Task<int>> next = type => _handler.GetAutoSaveSingleFileCount(
                new AutoSaveSettings { Prefix = "Scan", Postfix = postfix, ZerosPadding = 4, SaveDirectory = directory, FileType = type });

            // The next number is one past the highest of the type: 0007 gives 8 for RMN, 0012
            // gives 13 for SPC and 0040 gives 41 for ASCII. *ALL takes the highest over all types,
            // giving 41.
            Assert.Equal(8, await next("RMN"));
            Assert.Equal(13, await next("SPC"));
            Assert.Equal(41, await next("ASCII"));
            Assert.Equal(41, await next("*ALL"));
            postfix = 50;
            // A postfix of 50 above every number found is returned as it is.
            Assert.Equal(50, await next("RMN"));
            postfix = 0;
            directory = InFolder("missing");
            // A folder that doesn't exist gives the postfix, here 0.
            Assert.Equal(0, await next("RMN"));
        }

        [Fact]
        public void CommandScriptsAreReadFromTextJsonAndProtectedFiles()
        {
            var script = Tuple.Create(new List<string> { "laser arm", "acquire 1000" }, new List<float> { 5f, 30f });
            // The text script has a blank line and padded spaces. Blank lines are dropped and
            // commands are trimmed, and a text script has no float values.
            File.WriteAllText(InFolder("script.txt"), "laser arm\r\n\r\n  acquire 1000  \r\n");
            JsonTools.SerializeFile(script, InFolder("script.json"));
            JsonTools.SerializeFileToBson(script, InFolder("script.bson"));
            File.WriteAllText(InFolder("broken.bson"), "plain text");

            Assert.Equal(script.Item1, _handler.ReadCommandScript(InFolder("script.txt")).Item1);
            Assert.Empty(_handler.ReadCommandScript(InFolder("script.txt")).Item2);
            foreach (var name in new[] { "script.json", "script.bson" })
            {
                var read = _handler.ReadCommandScript(InFolder(name));
                Assert.Equal(script.Item1, read.Item1);
                Assert.Equal(script.Item2, read.Item2);
            }

            // A .bson file that isn't BSON gives an empty command list instead of an error.
            Assert.Empty(_handler.ReadCommandScript(InFolder("broken.bson")).Item1);
        }
    }
}
