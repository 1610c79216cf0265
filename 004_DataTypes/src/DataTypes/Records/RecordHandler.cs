using System;
using System.IO;
using Microsoft.Win32;
using Torratra.Common;
using Torratra.DataTypes;

namespace Torratra.Records
{
    /// <summary>
    /// Reads and writes the files the user chooses: records, spectra and text reports.
    /// </summary>
    public class RecordHandler
    {
        private const string _logger = "Torratra.Records.RecordHandler";

        /// <summary>
        /// Gets or sets the last file the user chose, where the next dialog starts.
        /// </summary>
        public static string LastSaveFilePath { get; set; }

        /// <summary>
        /// Asks where to save a text report named after the instrument; the choice becomes <see cref="LastSaveFilePath" />.
        /// </summary>
        public ERR TextFileDialog(ERR err, string serialNumber)
        {
            var dialog = new SaveFileDialog
            {
                Filter = "Text Files (*.txt)|*.txt",
                FileName = string.Format("{0}_{1:yyyyMMdd_HHmmss}.txt", serialNumber, DateTime.Now),
                InitialDirectory = Path.GetDirectoryName(LastSaveFilePath)
            };
            if (dialog.ShowDialog() == true)
            {
                LastSaveFilePath = dialog.FileName;
            }
            else
            {
                err.SetError(ErrorCodeEnum.CANCELED);
            }

            return err;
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
    }
}
