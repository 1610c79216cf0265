using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.Common;
using Torratra.DataTypes;

namespace Torratra.Records
{
    /// <summary>
    /// Writes PDF reports: the report of a spectrum, and any report laid out on a <see cref="ReportWriter" />.
    /// </summary>
    public class ReportGenerator
    {
        private const string _logger = "Torratra.Records.ReportGenerator";

        /// <summary>
        /// Writes the report of a sample that is not in the compliance database: its spectrum's fields, the results
        /// the instrument found, and its signatures.
        /// </summary>
        /// <returns>False when the report could not be written; the error is logged.</returns>
        public bool PdfReport(SpectrumItem item, string path, List<SignatureAdapter> signatures)
        {
            return Write(path, ReportStrings.SampleReportTitle, report =>
            {
                report.Field(ReportStrings.Name, item.Name);
                report.Field(ReportStrings.Id, item.SampleId);
                report.Field(ReportStrings.User, item.Username);
                report.Field(ReportStrings.Acquired, item.AcquireDateTime.ToString(GlobalParams.DateTimeString));
                report.Field(ReportStrings.OperatingProcedure,
                    item.OperatingProcedure == null ? string.Empty : $"{item.OperatingProcedure.Name} (V{item.OperatingProcedure.Version})");
                report.Field(ReportStrings.SerialNumber, item.SerialNum);
                report.Field(ReportStrings.Wavelength, item.Wavelength);
                report.Field(ReportStrings.IntegrationTime, item.IntTime);
                report.Field(ReportStrings.LaserPower, item.LaserPwr);
                report.Field(ReportStrings.Averages, item.Averages);
                report.Field(ReportStrings.LotId, item.LotId);
                report.Field(ReportStrings.BatchId, item.Batch);
                report.Field(ReportStrings.Container, item.Container);
                report.Field(ReportStrings.Comment, item.Comment);

                // Each row has four cells in the order of the table's columns. Correlations come
                // before mixtures, and a score of 0.91234 shows as "0.912".
                var results = item.Correlations.Select(x => new[] { ReportStrings.LibraryMatch, x.Name, x.SourceLibrary, x.MatchScore.ToString("0.000") })
                    .Concat(item.Mixtures.Select(x => new[] { ReportStrings.Mixture, x.Name, x.SourceLibrary, x.MatchScore.ToString("0.000") }));
                // The p-value row is added last, and only when the item has a validation.
                if (item.Validation != null)
                {
                    // The rows stay a lazy query and are built only when Table enumerates them, so
                    // an error in building them is still caught by Write.
                    results = results.Concat(new[]
                    {
                        new[]
                        {
                            ReportStrings.PValue, item.Validation.Name, item.Validation.SampleName,
                            string.Format(ReportStrings.PValueResult, item.Validation.PValue, item.Validation.Passed ? ReportStrings.Passed : ReportStrings.Failed)
                        }
                    });
                }

                report.Heading(ReportStrings.Results);
                // The proportions add up to 1, but Table scales them by their sum anyway.
                report.Table(new[] { ReportStrings.Type, ReportStrings.Name, ReportStrings.Source, ReportStrings.Score }, new[] { 0.2, 0.35, 0.25, 0.2 }, results);
                report.Signatures(signatures);
            });
        }

        /// <summary>
        /// Lays out a report titled <paramref name="title" /> with <paramref name="content" /> and saves it to
        /// <paramref name="path" />.
        /// </summary>
        /// <returns>False when the report could not be written; the error is logged.</returns>
        internal bool Write(string path, string title, Action<ReportWriter> content)
        {
            // Any exception from laying out, from content or from saving is logged and returned as
            // false. Nothing is rethrown.
            try
            {
                var report = new ReportWriter(title);
                content(report);
                report.Save(path);
                return true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
                return false;
            }
        }
    }
}
