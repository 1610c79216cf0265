using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Torratra.DataTypes;

namespace Torratra.Instruments.Devices
{
    /// <summary>
    /// Operations of the Linux-based units: file uploads, library management, firmware update and
    /// log download. Each Task&lt;ERR&gt; method takes the caller's error object and returns the
    /// resulting one.
    /// </summary>
    public interface IOs
    {
        /// <summary>
        /// The Operating System for the spectrometer, also known as middleware.
        /// </summary>
        /// <param name="err">error level
        /// <see cref="ERR"/>
        /// </param>
        /// <param name="byteArray">Raw bytes of the update file as a byte array.</param>
        /// <returns></returns>
        Task<ERR> UploadAccessFile(ERR err, byte[] byteArray);


        /// <summary>
        /// Sends the Linux package to the device.
        /// </summary>
        /// <param name="err">error level
        /// <see cref="ERR"/>
        /// </param>
        /// <param name="byteArray">Raw bytes of the update file as a byte array.</param>
        /// <param name="fileName">Filename of the package being sent.</param>
        /// <returns></returns>
        Task<ERR> UploadLinuxPackage(ERR err, byte[] byteArray, string fileName);

        /// <summary>
        /// Updates the firmware only and does not upload middleware, the Operating System. This version of update will not reboot the device,
        /// so the device is free to communicate right after removing power. This is only supported on Linux.
        /// </summary>
        /// <param name="err">error level
        /// <see cref="ERR"/>
        /// </param>
        /// <returns></returns>
        Task<ERR> UpdateDeviceFirmware(ERR err);

        /// <summary>
        /// Updates the Linux USB Mass Storage for Micro QX based devices.
        /// </summary>
        /// <param name="err">error level
        /// <see cref="ERR"/>
        /// </param>
        /// <returns></returns>
        Task<ERR> FirmwareUpdate(ERR err, string scriptFileName);

        Task<ERR> EnableDisableStjLibrary(ERR err, EnableDisable enableDisable, string libraryName);

        /// <summary>
        /// In Linux, EnabledLibraryList and DisabledLibraryList are replaced, not added to, by this
        /// call.
        /// </summary>
        Task<ERR> ListStjLibraries(ERR err);

        Task<ERR> UploadUserLibrarySpectra(ERR err, byte[] byteArray, string libraryName, string spectraName);

        Task<ERR> RenameLibrary(ERR err, string oldLibraryName, string newLibraryName);

        Task<ERR> DeleteLibrary(ERR err, string libraryName, SpectrometerType type);

        Task<ERR> ListUserLibraries(ERR err);

        Task<ERR> ListUserLibraryContents(ERR err, string libraryName);

        Task<ERR> EnableDisableUserLibrary(ERR err, EnableDisable enableDisable, string libraryName);

        Task<ERR> ReloadLibraries(ERR err);

        /// <summary>
        /// In Linux, this reads the file named by SpectraDownloadFilePath, which the start of an
        /// acquisition sets, and clears that path afterwards.
        /// </summary>
        Task<ERR> DownloadSpectrum(ERR err);

        bool IsNorthFork { get; set; }

        List<string> EnabledLibraryList { get; set; }

        List<string> DisabledLibraryList { get; set; }
        /// <summary>
        /// Set from the device's reply to the start command. It is empty until an acquisition
        /// succeeds.
        /// </summary>
        string SpectraDownloadFilePath { get; set; }

        List<SpectrumItem> LastDownloadedSpectraList { get; set; }

        List<string> CurrentUserLibraryContents { get; set; }

        string MqxFirmwareFilePath { get; set; }

        string VcommFirmwareFilePath { get; set; }

        /// <summary>
        /// In Linux, these versions gate which interlock query and which library uploads are
        /// allowed. An unset version compares as older.
        /// </summary>
        Version MqxFoxCreekFirmwareVersion { get; set; }

        Version VcommNorthForkFirmwareVersion { get; set; }

        Version KernelFirmwareVersion { get; set; }

        Task<ERR> UpdateLinuxMqxFirmware(ERR err, byte[] mqxByteArray, byte[] vcommByteArray);

        /// <summary>
        /// In Linux, files are chosen by case-insensitive name fragments. A fragment that matches
        /// no file, or more than one, is skipped.
        /// </summary>
        Task<ERR> UpdateLinuxMqxFirmware(ERR err, List<Tuple<string, byte[]>> files);

        Task<ERR> RebootDevice(ERR err);

        Task<ERR> UploadEncryptedLibrary(ERR err, IEnumerable<string> filePathList);

        Task<ERR> ListWysriLibraries(ERR err);

        Task<ERR> DownloadLogFiles(ERR err);
        /// <summary>
        /// Rebuilt by the main log download. The other log kinds append to it.
        /// </summary>
        System.Text.StringBuilder CombinedLogFiles { get; set; }

        Task<ERR> EnableDisableWysriLibrary(ERR err, EnableDisable enableDisable, string libraryName);
        Task<ERR> GetStjLibraryVersion(ERR err);
        string StjLibraryVersion { get; set; }
    }
}
