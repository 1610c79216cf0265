/*
 * Checks round trips and rules of the data types without a compliance database. It covers the
 * instrument library binary, operating procedure JSON, the conversion between device spectra and
 * stored samples, name and CAS number validation, instrument name mapping, and the specialized
 * devices settings file. Each test builds a value, passes it through the conversion and compares
 * the fields that must survive. Only the last test touches the disk, at the path DataLocations
 * gives, and it deletes the file afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torratra.Common;
using Torratra.Compliance;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.UserSettings;
using Xunit;

namespace Torratra.Tests
{
    public class DataTypesTests
    {
        [Fact]
        public void LibraryBinaryForTheInstrumentReadsBackAsTheSameLibrary()
        {
            // A library with one three-point sample is written with BuildInstrument and parsed
            // back by the byte-array constructor.
            var library = new Library { Name = "Solvents", Version = 3, Description = "common solvents", Process = 2 };
            var device = new LibrarySampleDevice { Name = "Acetone", FirstWavenumber = 200, IntensitiesCount = 3 };
            library.Samples.Add(new LibrarySample(device, new List<float> { 1.5f, 2.5f, 3.5f }, 0));

            var bytes = library.BuildInstrument();
            var read = new Library(bytes);

            // The Id is compared too, so the binary carries the library's identity, which
            // ReadLibraryGuid also reads straight from the bytes.
            Assert.Equal((library.Id, "Solvents", 3, "common solvents", 2), (read.Id, read.Name, read.Version, read.Description, read.Process));
            Assert.Equal(new[] { 1.5f, 2.5f, 3.5f }, read.Samples.Single().Intensities);
            Assert.Equal(("Acetone", 200), (read.Samples.Single().Name, read.Samples.Single().FirstWavenumber));
            Assert.Equal(library.Id, read.ReadLibraryGuid(bytes));
            // Passing a two-byte argument changes the output, so the bytes depend on that
            // argument.
            Assert.NotEqual(bytes, library.BuildInstrument(new byte[] { 0x5A, 0xA5 }));

            // Dropping the last 8 bytes must make the reader throw InvalidDataException rather
            // than return a partial library.
            Assert.Throws<System.IO.InvalidDataException>(() => new Library(bytes.Take(bytes.Length - 8).ToArray()));
        }

        [Fact]
        public void OperatingProcedureWithRegionsRoundTripsThroughJsonAndCopies()
        {
            var op = new OperatingProcedure
            {
                Name = "Lactose",
                PrimaryModel = new Model(new Pearson("Pearson", 0.9, 2, new Region(500f, 1800f))),
                Verification = new Verification()
            };

            // The region's start and end must survive the JSON round trip through JsonTools.
            var read = JsonTools.Deserialize<OperatingProcedure>(JsonTools.Serialize(op));
            Assert.Equal((500f, 1800f), (read.PrimaryModel.Pearson.RegionOfInterest.Start, read.PrimaryModel.Pearson.RegionOfInterest.End));

            // Copy takes the threshold and region values and gives the copy its own Region object,
            // as NotSame checks.
            var copy = new Pearson();
            copy.Copy(read.PrimaryModel.Pearson);
            Assert.Equal((0.9, 1800f), (copy.Threshold, copy.RegionOfInterest.End));
            Assert.NotSame(read.PrimaryModel.Pearson.RegionOfInterest, copy.RegionOfInterest);
        }

        [Fact]
        public void DeviceSpectrumBecomesASampleAndBack()
        {
            var spectrum = new SpectrumItem
            {
                Name = "Tablet",
                SampleId = Guid.NewGuid().ToString(),
                SerialNum = "M3-0042",
                FirstWavenumber = 176,
                IntensitiesCount = 3,
                Intensities = new List<float> { 10, 20, 30 },
                IntTime = 250,
                Averages = 4,
                LaserPwrLevel = 2,
                Baselined = true,
                AcquireDateTime = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc),
                LastCalDateTime = new DateTime(2024, 4, 1, 8, 0, 0, DateTimeKind.Utc),
            };
            spectrum.Correlations.Add(new CorrelationItem { Name = "Lactose", SourceLibrary = "Excipients", MatchScore = 0.97f });
            spectrum.Mixtures.Add(new CorrelationItem { Name = "Starch", SourceLibrary = "Excipients", MatchScore = 0.4f });

            // ToSample parses the string SampleId as a Guid and turns both correlations and
            // mixtures into results, so two results carry the same source library. The integration
            // time of 250 lands in the acquisition method.
            var sample = spectrum.ToSample();
            Assert.Equal(Guid.Parse(spectrum.SampleId), sample.SampleId);
            Assert.Equal(new[] { "Excipients", "Excipients" }, sample.Results.Select(r => r.SourceLibraryName));
            Assert.Equal(250f, sample.OperatingProcedure.AcquisitionMethod.IntegrationTime);

            // ToSpectrumItem splits the results back into one correlation and one mixture. It
            // keeps the name, serial number, averages, laser level, intensities and acquisition
            // time.
            var back = sample.ToSpectrumItem();
            Assert.Equal((spectrum.Name, spectrum.SerialNum, spectrum.Averages, spectrum.LaserPwrLevel), (back.Name, back.SerialNum, back.Averages, back.LaserPwrLevel));
            Assert.Equal(spectrum.Intensities, back.Intensities);
            Assert.Equal(spectrum.AcquireDateTime, back.AcquireDateTime);
            Assert.Equal(("Lactose", "Starch"), (back.Correlations.Single().Name, back.Mixtures.Single().Name));
        }

        [Fact]
        public void NamesAndCasNumbersFollowTheRules()
        {
            // jdoe passes, while a name with a space or one of 21 characters fails.
            Assert.True(Rules.ValidateUserName("jdoe"));
            Assert.False(Rules.ValidateUserName("j doe"));
            Assert.False(Rules.ValidateUserName(new string('a', 21)));
            // A character outside ASCII makes a generic name invalid.
            Assert.False(Rules.ValidateGenericName("name\u4e2d"));
            // For 7732-18 the CAS check digit is (8·1+1·2+2·3+3·4+7·5+7·6) mod 10 = 105 mod 10 =
            // 5. So the form ending in -5 passes, the same digits ending in 4 fail, and the digits
            // without dashes fail.
            Assert.True(Rules.ValidateCasrn("7732-18-5"));
            Assert.False(Rules.ValidateCasrn("7732-18-4"));
            Assert.False(Rules.ValidateCasrn("7732185"));
            // Group 2 is accepted and group 3 is not.
            Assert.True(Rules.ValidateGroup(2));
            Assert.False(Rules.ValidateGroup(3));
        }

        [Fact]
        public void InstrumentNamesMapToSpectrometerTypes()
        {
            // GetSpectrometerType maps model strings to types, and EnumHelper.FromString maps a
            // model name directly. AsType(100) must give VialHolder.
            Assert.Equal(SpectrometerType.M3, "Mira M-3 XTR".GetSpectrometerType());
            Assert.Equal(SpectrometerType.CBExM, "CBEx-M 2".GetSpectrometerType());
            Assert.Equal(SpectrometerType.MiraM2, "Mira M-2".GetSpectrometerType());
            Assert.Equal(SpectrometerType.WagonHound_FIT, "WagonHound FIT".GetSpectrometerType());
            Assert.Equal(SpectrometerType.NorthForkOriginal, "NorthFork Original".GetSpectrometerType());
            Assert.Equal(SpectrometerType.Benchtop, EnumHelper.FromString("Sierra 2"));
            Assert.Equal(AttachmentTipTypes.VialHolder, AttachmentTipTypes.Undefined.AsType(100));
        }

        [Fact]
        public void SpecializedDevicesSettingsSavedAreWhatTheNextStartReads()
        {
            // Settings for three device families are filled in, including a current profiler
            // experiment copied from the one in the list.
            var settings = new SpecializedDevicesSettings();
            settings.DrsSettings.IsOn = true;
            settings.DrsSettings.NumberSamples = 7;
            var experiment = new ProfilerExperiment { Name = "Tablet", Averages = 3 };
            experiment.Positions.Add(new ProfilerExperimentPosition { PositionNumber = 1, Gimbal = 250, IntegrationTime = 0.5 });
            settings.ProfilerSettings.Experiments.Add(experiment);
            settings.ProfilerSettings.CurrentExperiment.Copy(experiment);
            settings.DualStepperSettings.DualStepperOn = true;
            settings.DualStepperSettings.StepperTwoEndPosition = 900;
            // Save writes to this path from the data locations; the file is deleted in finally so
            // that a later run starts without it.
            var path = DataLocations.Load().SpecializedDevicesSettings;
            try
            {
                Assert.True(settings.Save());

                // as CommandControllerFactory reads them at start
                var read = JsonTools.DeserializeFile<SpecializedDevicesSettings>(path);
                Assert.True(read.DrsSettings.IsOn);
                Assert.Equal(7, read.DrsSettings.NumberSamples);
                Assert.Equal("Tablet", read.ProfilerSettings.Experiments.Single().Name);
                Assert.Equal(250, read.ProfilerSettings.CurrentExperiment.Positions.Single().Gimbal);
                Assert.Equal(3, read.ProfilerSettings.CurrentExperiment.Averages);
                // DualStepperOn, set before saving, is read back through DualStepperEnabled.
                Assert.True(read.DualStepperSettings.DualStepperEnabled);
                Assert.Equal(900, read.DualStepperSettings.StepperTwoEndPosition);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
