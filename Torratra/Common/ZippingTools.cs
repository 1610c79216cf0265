using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Torratra.Common {
    /// <summary>
    ///     Zips a folder into one archive: the support files the user sends to the manufacturer.
    /// </summary>
    public static class ZippingTools {
        private const string Logger = "Torratra.Common.ZippingTools";

        /// <summary>
        ///     Zips the files of a directory as they are.
        /// </summary>
        /// <returns>false when the archive could not be written (the error is logged, no part of it is left)</returns>
        public static bool FastZipDirectory(string sourceDirectory, string zipFileName, bool recurse, bool createEmptyDirectories = false) {
            return Zip(sourceDirectory, zipFileName, recurse, createEmptyDirectories, null);
        }

        /// <summary>
        ///     Zips the files of a directory encrypted with the manufacturer's password
        ///     (<see cref="SecurityStrings.CommonZipPassword" />), so that only its support opens them.
        /// </summary>
        /// <returns>false when the archive could not be written (the error is logged, no part of it is left)</returns>
        public static bool FastZipVelvivelDirectory(string sourceDirectory, string zipFileName, bool recurse, bool createEmptyDirectories = false) {
            return Zip(sourceDirectory, zipFileName, recurse, createEmptyDirectories, SecurityStrings.CommonZipPassword);
        }

        /// <summary>
        /// A null password writes an unencrypted archive.
        /// </summary>
        private static bool Zip(string sourceDirectory, string zipFileName, bool recurse, bool createEmptyDirectories, string password) {
            try {
                // A null file filter takes every file. An existing file at zipFileName is
                // replaced.
                new FastZip { CreateEmptyDirectories = createEmptyDirectories, Password = password }
                    .CreateZip(zipFileName, sourceDirectory, recurse, null);
                return true;
            } catch (Exception ex) {
                // MemberLocation yields "Zip" here.
                SystemLogger.Exception(Logger, SystemLogger.MemberLocation(), ex);
                // Removes what was written so that no broken archive is left behind. An exception
                // from Delete escapes this method.
                if (File.Exists(zipFileName)) {
                    File.Delete(zipFileName);
                }

                return false;
            }
        }
    }
}
