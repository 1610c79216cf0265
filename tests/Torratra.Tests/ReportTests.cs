/*
 * Tests that the PDF reports from ReportController and ReportGenerator hold the expected text,
 * page layout and images. Each test builds samples, libraries, procedures, signatures or audit
 * events in memory and writes a report into a temporary folder made for that test. It then reads
 * the file back with PdfSharp and searches the text drawn on each page. The Text helper walks each
 * page's content stream and joins every string operand with single spaces, so each assertion is a
 * substring check on that joined text. The constructor sets the global software version that
 * reports print and creates the folder, and Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Controllers;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Torratra.Common;
using Torratra.Compliance;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Sample;
using Torratra.DataTypes.Signatures;
using Torratra.Records;
using Xunit;

namespace Torratra.Tests
{
    public class ReportTests : IDisposable
    {
        /// <summary>
        /// Unique temporary folder holding every PDF a test writes. xUnit makes a new instance for
        /// each test, so tests never share a folder.
        /// </summary>
        private readonly string _folder;

        public ReportTests()
        {
            // as the start does (App)
            GlobalParams.SoftwareVersion = new Version(4, 1, 0);
            // A fresh GUID name keeps this test's files apart from other runs and from files
            // already in the temp path.
            _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete removes the whole folder, including any PDFs the test left in
            // it.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SampleReportsListTheSamplesTheirResultsAndSignatures()
        {
            // Only this sample gets a p-value result and a signature level, so the reports can
            // show a signed and an unsigned sample side by side.
            var signed = NewSample("Ibuprofen lot 7", "B-100", new SampleResult { ResultType = ResultType.Pearson, Name = "Ibuprofen", SourceLibraryName = "Actives", ResultScore = 0.987f });
            signed.PValueResult = new PValueResult { Name = "Ibuprofen TS", SampleName = "Reference", PValue = 0.42, Passed = true };
            signed.SignatureLevel = 2;
            var unsigned = NewSample("Lactose drum 3", "B-100", new SampleResult { ResultType = ResultType.Mixture, Name = "Lactose", SourceLibraryName = "Excipients", ResultScore = 0.61f });
            var signatures = new List<BaseSignature> { NewSignature(1, "lab.manager", "Reviewed", "Spectrum looks right") };

            var sample = Path.Combine(_folder, "sample.pdf");
            var summary = Path.Combine(_folder, "summary.pdf");
            var batch = Path.Combine(_folder, "batch.pdf");
            var spectrum = Path.Combine(_folder, "spectrum.pdf");
            // Each report call returns true once the file is written, and the text checks below
            // depend on these files.
            Assert.True(ReportController.Singleton().SampleReport(sample, signed, signatures));
            Assert.True(ReportController.Singleton().SampleSummaryReport(summary, new List<Sample> { signed, unsigned }));
            Assert.True(ReportController.Singleton().BatchReport(batch, new List<Sample> { signed, unsigned }));
            Assert.True(new ReportGenerator().PdfReport(
                new SpectrumItem
                {
                    Name = "Field scan", SerialNum = "R-2001",
                    Correlations = new List<CorrelationItem> { new CorrelationItem { Name = "Acetaminophen", SourceLibrary = "Actives", MatchScore = 0.95f } }
                },
                spectrum, new List<SignatureAdapter> { new SignatureAdapter(2, 1700000000, Guid.NewGuid(), "qa.release", "Released", "Batch OK") }));

            var text = Text(sample);
            // Assert.Single returns normally here, so the single sample report fits on one page.
            Assert.Single(text);
            // "software version 4.1.0" comes from GlobalParams.SoftwareVersion, set in the
            // constructor. "p = 0.42, Passed" joins the PValue and Passed fields of the p-value
            // result.
            Assert.All(new[] { "Sample Report", "software version 4.1.0", "Ibuprofen lot 7", "Ibuprofen", "Actives", "0.987", "Ibuprofen TS", "p = 0.42, Passed", "lab.manager", "Reviewed", "Spectrum looks right" },
                x => Assert.Contains(x, text[0]));
            text = Text(summary);
            // The summary prints each result as name and score to three decimals, so 0.61f appears
            // as "Lactose (0.610)".
            Assert.All(new[] { "Sample Summary Report", "Ibuprofen lot 7", "Ibuprofen (0.987)", "Lactose drum 3", "Lactose (0.610)" }, x => Assert.Contains(x, text[0]));
            text = Text(batch);
            // "Identify actives (V3)" joins the procedure name with its Version 3 from NewSample.
            // DataTypesStrings.Unsigned is expected for the sample left without a signature level.
            Assert.All(new[] { "Batch Report", "B-100", "Identify actives (V3)", "Ibuprofen lot 7", "Lactose drum 3", DataTypesStrings.Unsigned }, x => Assert.Contains(x, text[0]));
            text = Text(spectrum);
            // The spectrum report reuses the "Sample Report" title. The 0.95f match score is
            // printed as "0.950".
            Assert.All(new[] { "Sample Report", "Field scan", "R-2001", "Acetaminophen", "0.950", "qa.release", "Released", "Batch OK" }, x => Assert.Contains(x, text[0]));
        }

        [Fact]
        public void LibraryAndTrainingSetReportsListSamplesProceduresAndSignatures()
        {
            var library = new Library { Name = "Actives", Version = 4, Description = "Active ingredients" };
            // The test relies on a new Library already having a ComplianceMetaData object, so it
            // can set Author directly.
            library.ComplianceMetaData.Author = new User { UserName = "jdoe", FullName = "Jane Doe" };
            library.Samples.Add(new LibrarySample { Name = "Ibuprofen", SampleId = Guid.NewGuid() });
            library.Samples.Add(new LibrarySample { Name = "Caffeine", SampleId = Guid.NewGuid() });
            var procedures = new List<OperatingProcedure> { new OperatingProcedure { Name = "Identify actives", Version = 3 } };
            var signatures = new List<BaseSignature> { NewSignature(2, "qa.release", "Approved", "For use") };
            var trainingSet = new Library { Name = "Ibuprofen TS", TrainingSetSampleName = "Ibuprofen reference" };

            var libraryPath = Path.Combine(_folder, "library.pdf");
            var trainingSetPath = Path.Combine(_folder, "trainingset.pdf");
            Assert.True(ReportController.Singleton().LibraryReport(libraryPath, library, procedures, signatures));
            Assert.True(ReportController.Singleton().TrainingSetReport(trainingSetPath, trainingSet, new List<OperatingProcedure>(), new List<BaseSignature>()));

            var text = Text(libraryPath)[0];
            // The author is expected as full name followed by user name in parentheses. The second
            // sample's GUID and the procedure's Guid must appear as text.
            Assert.All(new[] { "Library Report", "Actives", "Active ingredients", "Jane Doe (jdoe)", "Ibuprofen", "Caffeine", library.Samples[1].SampleId.ToString(),
                "Identify actives", procedures[0].Guid.ToString(), "qa.release", "Approved", "For use" }, x => Assert.Contains(x, text));
            text = Text(trainingSetPath)[0];
            // The training set report is given empty procedure and signature lists, so
            // ReportStrings.None is expected in place of them.
            Assert.All(new[] { "Training Set Report", "Ibuprofen TS", "Ibuprofen reference", ReportStrings.None }, x => Assert.Contains(x, text));
        }

        [Fact]
        public void OperatingProcedureReportListsTheMethodTheModelsAndSignatures()
        {
            var op = new OperatingProcedure
            {
                Name = "Verify ibuprofen", Version = 2, Description = "Incoming goods",
                Verification = new Verification { TrainingSetName = "Ibuprofen TS", Version = 5, ConfidenceInterval = 0.95 },
                Identification = new Identification { Threshold = 0.9, Libraries = new List<GuidVersion> { new GuidVersion(Guid.NewGuid(), 4) { Name = "Actives" } } },
            };
            // AcquisitionMethod is used without being created, so a new OperatingProcedure is
            // expected to supply one.
            op.AcquisitionMethod.IntegrationTime = 1.5f;
            var path = Path.Combine(_folder, "op.pdf");

            Assert.True(ReportController.Singleton().OperatingProcedureReport(path, op, new List<BaseSignature> { NewSignature(1, "lab.manager", "Checked", "Settings as agreed") }));

            var text = Text(path)[0];
            // 1.5.ToString() uses the current culture, so the check matches whichever decimal
            // separator the report prints. "Ibuprofen TS (V5)" and "Actives (V4)" join each name
            // with its version.
            Assert.All(new[] { "Operating Procedure Report", "Verify ibuprofen", "Incoming goods", op.Guid.ToString(), "Acquisition method", 1.5.ToString(),
                "Ibuprofen TS (V5)", "Actives (V4)", "lab.manager", "Settings as agreed" }, x => Assert.Contains(x, text));
            // The procedure sets no mixture libraries, so that section heading must be absent.
            Assert.DoesNotContain("Mixture libraries", text);
        }

        [Fact]
        public void LongAuditTrailGoesOnOverNumberedPages()
        {
            // 150 events with long details are enough to fill more than one page. Each gets a
            // distinct timestamp, user name and event number.
            var events = Enumerable.Range(1, 150).Select(i => new Events(new DbEvents(Guid.NewGuid(), EventType.UserAccount, EventAction.PasswordChanged,
                1700000000 + i, "user" + i, "R-2001", $"Event number {i} with details long enough to wrap inside the details column of the table"))
            {
                FullName = "Full Name " + i
            }).ToList();
            var path = Path.Combine(_folder, "audit.pdf");

            Assert.True(ReportController.Singleton().AuditTrailReport(path, events));

            var pages = Text(path);
            // The table must carry on past the first page instead of being cut off.
            Assert.True(pages.Length > 1);
            // The trailing space keeps "Event number 1" from matching events 10 to 19 and 100 to
            // 150.
            Assert.Contains("Event number 1 ", pages[0]);
            Assert.Contains("Full Name 1 (user1)", pages[0]);
            Assert.Contains("Event number 150 ", pages.Last());
            // The footer on the last page shows the total page count, for example "Page 3 of 3"
            // for a three-page report.
            Assert.Contains($"Page {pages.Length} of {pages.Length}", pages.Last());
            // Every later page repeats the column header, which includes "Details".
            Assert.All(pages.Skip(1), x => Assert.Contains("Details", x));
            // Each event appears on exactly one page, so no row is lost or repeated where a page
            // breaks.
            Assert.All(Enumerable.Range(1, 150), i => Assert.Single(pages, page => page.Contains($"Event number {i} ")));
        }

        [Fact]
        public void SstReportShowsTheResultUnderTheReportLogo()
        {
            var test = new SuitabilityTest
            {
                SstId = Guid.NewGuid(), DeviceSerialNum = "R-2001", Passed = false, Expired = true, Timestamp = DateTime.UtcNow,
                DeviceMetaData = new SuitabilityTest.SstDeviceMetaData { SmartTipExpireDate = 1700000000 },
                XAxis = new SuitabilityTest.SstAxisResult { Passed = true }
            };
            var path = Path.Combine(_folder, "sst.pdf");
            // The SST report draws ReportLogo.jpg from the common data folder, so the test writes
            // a blank 991 by 343 JPEG there first.
            var logo = Path.Combine(DataLocations.Load().CommonData, "ReportLogo.jpg");
            using (var bitmap = new Bitmap(991, 343))
            {
                bitmap.Save(logo, ImageFormat.Jpeg);
            }

            try
            {
                Assert.True(ReportController.Singleton().SSTReport(path, test, new User { UserName = "tech", FullName = "Tech Nician" }));
            }
            finally
            {
                // The logo is deleted in finally so a failed report does not leave the file in the
                // shared data folder.
                File.Delete(logo);
            }

            var text = Text(path)[0];
            Assert.All(new[] { "System Suitability Test Report", test.SstId.ToString(), "R-2001", "Tech Nician (tech)", "Failed", "Passed", "Yes" },
                x => Assert.Contains(x, text));
            using (var document = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            {
                // The page's /XObject resource dictionary lists the external objects drawn on it.
                // Exactly one of them must have /Subtype /Image, which is the logo.
                var images = document.Pages[0].Resources.Elements.GetDictionary("/XObject");
                Assert.Single(images.Elements.Keys, x => images.Elements.GetDictionary(x).Elements.GetName("/Subtype") == "/Image");
            }
        }

        [Fact]
        public void ReportToAFolderThatDoesNotExistIsNotWritten()
        {
            var path = Path.Combine(_folder, "missing", "report.pdf");

            // Both generators must report failure when the target folder is missing.
            Assert.False(ReportController.Singleton().SampleSummaryReport(path, new List<Sample> { NewSample("Lactose drum 3", "B-100") }));
            Assert.False(new ReportGenerator().PdfReport(new SpectrumItem { Name = "Field scan" }, path, null));
            // The failed calls must not create the missing folder.
            Assert.False(Directory.Exists(Path.GetDirectoryName(path)));
        }

        /// <summary>
        /// Builds a sample with fixed procedure, spectrometer, metadata and compliance fields. The
        /// params array becomes the Results list, and no results gives an empty list.
        /// </summary>
        private static Sample NewSample(string name, string batchId, params SampleResult[] results)
        {
            return new Sample
            {
                SampleId = Guid.NewGuid(), Name = name, Version = 1, Username = "analyst",
                OperatingProcedure = new OperatingProcedure { Name = "Identify actives", Version = 3 },
                SampleSpectrometerData = new SampleSpectrometerData { SerialNumber = "R-2001", Wavelength = 785 },
                SampleMetaData = new SampleMetaData { BatchId = batchId, LotId = "L-1", Container = "Drum" },
                ComplianceMetaData = new ComplianceMetaData { Created = 1700000000, LastModified = 1700000100, Author = new User { UserName = "analyst" } },
                Results = results.ToList()
            };
        }

        private static BaseSignature NewSignature(int level, string userName, string reason, string comment)
        {
            return new BaseSignature { SignatureId = Guid.NewGuid(), Level = level, UserName = userName, Reason = reason, Comment = comment, Created = 1700000200 };
        }

        /// <summary>
        /// Reads the text drawn on each page of a PDF file.
        /// </summary>
        internal static string[] Text(string path)
        {
            using (var document = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            {
                // Pages are read in document order, so index 0 is the first page and Last() is the
                // final page.
                return document.Pages.Cast<PdfPage>().Select(x => string.Join(" ", Strings(ContentReader.ReadContent(x)))).ToArray();
            }
        }

        /// <summary>
        /// Recursive walk of a content object. A CString yields its value, an operator yields the
        /// strings among its operands, and a sequence yields its items' strings in order. Numbers,
        /// names and other objects yield nothing.
        /// </summary>
        private static IEnumerable<string> Strings(CObject content)
        {
            if (content is CString text)
            {
                return new[] { text.Value };
            }

            if (content is COperator op)
            {
                return Strings(op.Operands);
            }

            return content is CSequence sequence ? sequence.SelectMany(Strings) : Enumerable.Empty<string>();
        }
    }
}
