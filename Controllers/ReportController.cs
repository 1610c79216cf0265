/*
 * Turns compliance records into reports through one shared ReportGenerator: each public method
 * passes a path, a title resource and a lambda to Write, and returns Write's result unchanged. The
 * lambda lays the record out on the ReportWriter it is handed, as fields, headings, tables and a
 * signature block. Library and training-set reports share LibraryFields and LibraryTables, and
 * these share ComplianceFields with the operating procedure report. The private text helpers turn
 * results, pass/fail flags, booleans and users into the resource texts the cells show.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torratra.Common;
using Torratra.Compliance;
using Torratra.DataTypes;
using Torratra.DataTypes.Enums;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Sample;
using Torratra.DataTypes.Signatures;
using Torratra.Records;

namespace Controllers
{
    /// <summary>
    /// Writes the PDF reports of the compliance records: samples, batches, libraries, training sets, operating
    /// procedures, the audit trail and system suitability tests. Each report returns false when it could not be
    /// written; the error is logged.
    /// </summary>
    public class ReportController
    {
        /// <summary>
        /// Made on the first call to Singleton and handed back on every later call.
        /// </summary>
        private static ReportController _reportController;
        /// <summary>
        /// The one generator of this instance; every public report method writes through its Write.
        /// </summary>
        private readonly ReportGenerator _generator;

        /// <summary>
        /// Private, so the only instance comes from Singleton.
        /// </summary>
        private ReportController()
        {
            _generator = new ReportGenerator();
        }

        public static ReportController Singleton()
        {
            return _reportController ?? (_reportController = new ReportController());
        }

        public bool SampleReport(string path, Sample sample, List<BaseSignature> signatures)
        {
            // The lambda describes the content on the writer it receives; this method returns
            // whatever Write returns.
            return _generator.Write(path, ReportStrings.SampleReportTitle, report =>
            {
                report.Field(ReportStrings.Name, sample.Name);
                report.Field(ReportStrings.Version, sample.Version);
                report.Field(ReportStrings.Id, sample.SampleId);
                report.Field(ReportStrings.User, sample.Username);
                // Both times come from the compliance metadata, not from the spectrometer data.
                report.Field(ReportStrings.Acquired, new GlobalDateTime(sample.ComplianceMetaData.Created));
                report.Field(ReportStrings.LastModified, new GlobalDateTime(sample.ComplianceMetaData.LastModified));
                report.Field(ReportStrings.OperatingProcedure, sample.OperatingProcedure);
                report.Field(ReportStrings.SerialNumber, sample.SampleSpectrometerData.SerialNumber);
                report.Field(ReportStrings.Wavelength, sample.SampleSpectrometerData.Wavelength);
                report.Field(ReportStrings.LotId, sample.SampleMetaData.LotId);
                report.Field(ReportStrings.BatchId, sample.SampleMetaData.BatchId);
                report.Field(ReportStrings.Container, sample.SampleMetaData.Container);
                report.Field(ReportStrings.Comment, sample.SampleMetaData.Comment);

                // P-value results are left out here. Each other result becomes four cells: type
                // text, name, source library and score to three decimals. For example, a score of
                // 0.98765 shows as "0.988". The query is deferred and only runs when Table
                // enumerates it.
                var results = sample.Results.Where(x => x.ResultType != ResultType.PValue)
                    .Select(x => new[] { ResultTypeText(x.ResultType), x.Name, x.SourceLibraryName, x.ResultScore.ToString("0.000") });
                // When a p-value result exists it is added as the last row, with the sample name
                // in the source column and PValueText in the score column.
                if (sample.PValueResult != null)
                {
                    results = results.Concat(new[] { new[] { ReportStrings.PValue, sample.PValueResult.Name, sample.PValueResult.SampleName, PValueText(sample.PValueResult) } });
                }

                report.Heading(ReportStrings.Results);
                // One width per header, and they add up to 1 (0.2 + 0.35 + 0.25 + 0.2). Every row
                // above has four cells to match.
                report.Table(new[] { ReportStrings.Type, ReportStrings.Name, ReportStrings.Source, ReportStrings.Score }, new[] { 0.2, 0.35, 0.25, 0.2 }, results);
                report.Signatures(signatures);
            });
        }

        public bool SampleSummaryReport(string path, List<Sample> samples)
        {
            return _generator.Write(path, ReportStrings.SampleSummaryReportTitle, report =>
            {
                // One row per sample: name, creation time, operating procedure and the one-line
                // ResultsText.
                report.Field(ReportStrings.Samples, samples.Count);
                report.Heading(ReportStrings.Samples);
                report.Table(new[] { ReportStrings.Name, ReportStrings.Acquired, ReportStrings.OperatingProcedure, ReportStrings.Results },
                    new[] { 0.25, 0.2, 0.2, 0.35 },
                    samples.Select(x => new[] { x.Name, new GlobalDateTime(x.ComplianceMetaData.Created).ToString(), x.OperatingProcedure.ToString(), ResultsText(x) }));
            });
        }

        /// <summary>
        /// Writes the report of the samples of one batch taken with one operating procedure, with the signature level
        /// each sample has in <see cref="Sample.SignatureLevel" />.
        /// </summary>
        public bool BatchReport(string path, List<Sample> samples)
        {
            return _generator.Write(path, ReportStrings.BatchReportTitle, report =>
            {
                // Batch id and operating procedure come from the first sample alone, since all
                // samples are meant to share them. First throws on an empty list, so callers must
                // pass at least one sample.
                report.Field(ReportStrings.BatchId, samples.First().SampleMetaData.BatchId);
                report.Field(ReportStrings.OperatingProcedure, samples.First().OperatingProcedure);
                report.Field(ReportStrings.Samples, samples.Count);
                report.Heading(ReportStrings.Samples);
                // The widths 0.22 + 0.13 + 0.2 + 0.33 + 0.12 add up to 1. The Signed cell shows
                // DataTypesStrings.Unsigned for Level.Unsigned, otherwise the level formatted with
                // the current culture.
                report.Table(new[] { ReportStrings.Name, ReportStrings.LotId, ReportStrings.Acquired, ReportStrings.Results, ReportStrings.Signed },
                    new[] { 0.22, 0.13, 0.2, 0.33, 0.12 },
                    samples.Select(x => new[]
                    {
                        x.Name, x.SampleMetaData.LotId, new GlobalDateTime(x.ComplianceMetaData.Created).ToString(), ResultsText(x),
                        x.SignatureLevel == Level.Unsigned ? DataTypesStrings.Unsigned : x.SignatureLevel.ToString(CultureInfo.CurrentCulture)
                    }));
            });
        }

        /// <summary>
        /// Writes the report of a library, with the operating procedures that identify with it.
        /// </summary>
        public bool LibraryReport(string path, Library library, List<OperatingProcedure> procedures, List<BaseSignature> signatures)
        {
            return _generator.Write(path, ReportStrings.LibraryReportTitle, report =>
            {
                // The two shared helpers give the same layout as TrainingSetReport, apart from the
                // sample name field.
                LibraryFields(report, library);
                LibraryTables(report, library, procedures, signatures);
            });
        }

        /// <summary>
        /// Writes the report of a training set, with the operating procedures that verify against it.
        /// </summary>
        public bool TrainingSetReport(string path, Library trainingSet, List<OperatingProcedure> procedures, List<BaseSignature> signatures)
        {
            return _generator.Write(path, ReportStrings.TrainingSetReportTitle, report =>
            {
                LibraryFields(report, trainingSet);
                // The training set's sample name comes after the compliance fields and before the
                // tables.
                report.Field(ReportStrings.SampleName, trainingSet.TrainingSetSampleName);
                LibraryTables(report, trainingSet, procedures, signatures);
            });
        }

        public bool OperatingProcedureReport(string path, OperatingProcedure op, List<BaseSignature> signatures)
        {
            return _generator.Write(path, ReportStrings.OperatingProcedureReportTitle, report =>
            {
                report.Field(ReportStrings.Name, op.Name);
                report.Field(ReportStrings.Version, op.Version);
                report.Field(ReportStrings.Id, op.Guid);
                report.Field(ReportStrings.Description, op.Description);
                report.Field(ReportStrings.Enabled, YesNo(op.Enabled));
                // Author, creation and last-modified time follow the identity fields.
                ComplianceFields(report, op.ComplianceMetaData);

                // This section is written for every procedure; the flags below are shown as Yes or
                // No.
                var method = op.AcquisitionMethod;
                report.Heading(ReportStrings.AcquisitionMethod);
                report.Field(ReportStrings.IntegrationTime, method.IntegrationTime);
                report.Field(ReportStrings.AutoIntegration, YesNo(method.AutoIntegration));
                report.Field(ReportStrings.LaserPower, method.LaserPower);
                report.Field(ReportStrings.Averages, method.InternalAverages);
                report.Field(ReportStrings.Measurements, method.Count);
                report.Field(ReportStrings.Delay, method.DelayTime);
                report.Field(ReportStrings.Raster, YesNo(method.Raster));
                report.Field(ReportStrings.Reference, YesNo(method.Reference));
                report.Field(ReportStrings.Calibrated, YesNo(method.Calibrated));

                // The verification, identification and mixture sections are each written only when
                // set, so a procedure can show any mix of them.
                if (op.Verification != null)
                {
                    report.Heading(ReportStrings.Verification);
                    // The name is followed by the version, e.g. version 3 gives "Name (V3)".
                    report.Field(ReportStrings.TrainingSet, $"{op.Verification.TrainingSetName} (V{op.Verification.Version})");
                    report.Field(ReportStrings.SampleName, op.Verification.SampleName);
                    report.Field(ReportStrings.ConfidenceInterval, op.Verification.ConfidenceInterval);
                }

                if (op.Identification != null)
                {
                    report.Heading(ReportStrings.Identification);
                    report.Field(ReportStrings.Threshold, op.Identification.Threshold);
                    // One library per line, each as "Name (V2)".
                    report.Field(ReportStrings.Libraries, string.Join("\n", op.Identification.Libraries.Select(x => $"{x.Name} (V{x.Version})")));
                }

                if (op.MixtureLibraries != null)
                {
                    report.Heading(ReportStrings.MixtureLibraries);
                    report.Field(ReportStrings.Libraries, string.Join("\n", op.MixtureLibraries.Select(x => $"{x.Name} (V{x.Version})")));
                }

                report.Signatures(signatures);
            });
        }

        public bool AuditTrailReport(string path, List<Events> events)
        {
            return _generator.Write(path, ReportStrings.AuditTrailReportTitle, report =>
            {
                report.Field(ReportStrings.Events, events.Count);
                report.Heading(ReportStrings.Events);
                // Six widths that add up to 1. The user cell is "Full Name (id)", or the bare user
                // id when there is no full name. The time uses the same
                // GlobalParams.DateTimeString format as the system suitability test report.
                report.Table(new[] { ReportStrings.Time, ReportStrings.User, ReportStrings.Type, ReportStrings.Action, ReportStrings.SerialNumber, ReportStrings.Details },
                    new[] { 0.16, 0.14, 0.1, 0.17, 0.11, 0.32 },
                    events.Select(x => new[]
                    {
                        x.Created.ToString(GlobalParams.DateTimeString), string.IsNullOrEmpty(x.FullName) ? x.UserId : $"{x.FullName} ({x.UserId})",
                        x.EventTypeString, x.EventActionString, x.DeviceSerialNum, x.Details
                    }));
            });
        }

        /// <summary>
        /// Writes the report of a system suitability test run by <paramref name="user" />.
        /// </summary>
        public bool SSTReport(string path, SuitabilityTest test, User user)
        {
            return _generator.Write(path, ReportStrings.SstReportTitle, report =>
            {
                report.Field(ReportStrings.Id, test.SstId);
                report.Field(ReportStrings.Time, test.Timestamp.ToString(GlobalParams.DateTimeString));
                report.Field(ReportStrings.SerialNumber, test.DeviceSerialNum);
                report.Field(ReportStrings.User, UserText(user));
                // The overall result and the x-axis result are each shown as Passed or Failed.
                report.Field(ReportStrings.TestResult, PassedText(test.Passed));
                report.Field(ReportStrings.XAxis, PassedText(test.XAxis.Passed));
                // Expiry date and expired flag of the tip, taken from the test's device metadata.
                report.Field(ReportStrings.TipExpiry, new GlobalDateTime(test.DeviceMetaData.SmartTipExpireDate));
                report.Field(ReportStrings.TipExpired, YesNo(test.Expired));
            });
        }

        /// <summary>
        /// Identity and description fields of a library or training set, ending with the compliance
        /// fields.
        /// </summary>
        private static void LibraryFields(ReportWriter report, Library library)
        {
            report.Field(ReportStrings.Name, library.Name);
            report.Field(ReportStrings.Version, library.Version);
            report.Field(ReportStrings.Id, library.Id);
            report.Field(ReportStrings.Description, library.Description);
            report.Field(ReportStrings.Copyright, library.Copyright);
            ComplianceFields(report, library.ComplianceMetaData);
        }

        /// <summary>
        /// A samples table, then a table of the given procedures with the version in the current
        /// culture, then the signatures, so the signatures end the report.
        /// </summary>
        private static void LibraryTables(ReportWriter report, Library library, List<OperatingProcedure> procedures, List<BaseSignature> signatures)
        {
            report.Heading(ReportStrings.Samples);
            report.Table(new[] { ReportStrings.Name, ReportStrings.Id }, new[] { 0.5, 0.5 },
                library.Samples.Select(x => new[] { x.Name, x.SampleId.ToString() }));
            report.Heading(ReportStrings.OperatingProcedures);
            report.Table(new[] { ReportStrings.Name, ReportStrings.Version, ReportStrings.Id }, new[] { 0.4, 0.1, 0.5 },
                procedures.Select(x => new[] { x.Name, x.Version.ToString(CultureInfo.CurrentCulture), x.Guid.ToString() }));
            report.Signatures(signatures);
        }

        /// <summary>
        /// Used by the library fields and by the operating procedure report.
        /// </summary>
        private static void ComplianceFields(ReportWriter report, ComplianceMetaData metaData)
        {
            report.Field(ReportStrings.Author, UserText(metaData.Author));
            report.Field(ReportStrings.Created, new GlobalDateTime(metaData.Created));
            report.Field(ReportStrings.LastModified, new GlobalDateTime(metaData.LastModified));
        }

        /// <summary>
        /// Gets the results of a sample on one line, as the sample lists show them.
        /// </summary>
        private static string ResultsText(Sample sample)
        {
            // Results that are not p-values show as "Name (0.951)". A p-value result is added as
            // "Name: " plus PValueText, and all are joined with "; ". Two scores of 0.95123 and
            // 0.8 give "A (0.951); B (0.800)". With no results and no p-value, the text is empty.
            var results = sample.Results.Where(x => x.ResultType != ResultType.PValue).Select(x => $"{x.Name} ({x.ResultScore:0.000})").ToList();
            if (sample.PValueResult != null)
            {
                results.Add($"{sample.PValueResult.Name}: {PValueText(sample.PValueResult)}");
            }

            return string.Join("; ", results);
        }

        private static string ResultTypeText(ResultType type)
        {
            // Any type other than Mixture is shown as a library match; SampleReport filters out
            // p-value results before calling this.
            return type == ResultType.Mixture ? ReportStrings.Mixture : ReportStrings.LibraryMatch;
        }

        private static string PValueText(PValueResult result)
        {
            // Fills the PValueResult resource with the p-value as its first argument and the
            // Passed or Failed text as its second.
            return string.Format(ReportStrings.PValueResult, result.PValue, PassedText(result.Passed));
        }

        private static string PassedText(bool passed)
        {
            return passed ? ReportStrings.Passed : ReportStrings.Failed;
        }

        private static string YesNo(bool value)
        {
            return value ? ReportStrings.Yes : ReportStrings.No;
        }

        private static string UserText(User user)
        {
            // Same pattern as the audit trail user cell: "Full Name (user name)", or the bare user
            // name when there is no full name.
            return string.IsNullOrEmpty(user.FullName) ? user.UserName : $"{user.FullName} ({user.UserName})";
        }
    }
}
