/*
 * Produces support files for the user: the device log, a QC report and a zip of the errors folder.
 * Each method first deletes its earlier output at the path from DataLocations, so a file found
 * afterwards comes from this call. The device methods mark the view model busy while the
 * spectrometer works.
 */
using System.IO;
using Torratra.Common;
using Torratra.Instruments.Controller;
using Torratra.Instruments.Devices;

namespace Torratra.ViewModels
{
	internal static class SupportController
	{
		public static bool DownloadDeviceLogs(SpectrometerViewModel spectrometerViewModel)
		{
			var bRet = false;

			var logFileName = DataLocations.Load().NorthForkLogFilePath;
			if (File.Exists(logFileName))
			{
				File.Delete(logFileName);
			}


			// Logs are only downloaded when connected and DeviceProcessor equals 1; otherwise the
			// method returns false with the old log already removed.
			if (spectrometerViewModel.IsConnected && spectrometerViewModel.Spectrometer.DeviceProcessor == 1)
			{
				spectrometerViewModel.IsDeviceBusy = true;
				// Result blocks the calling thread until the download task finishes; the returned
				// flag is the negation of that task's result.
				bRet = !spectrometerViewModel.Spectrometer.DownloadLogFiles(logFileName).Result;
				spectrometerViewModel.IsDeviceBusy = false;
			}


			return bRet;
		}

		public static bool LoadQcInformation(SpectrometerViewModel spectrometerViewModel)
		{
			var qcFileName = DataLocations.Load().QcReportFilePath;

			if (File.Exists(qcFileName))
			{
				File.Delete(qcFileName);
			}

			if (spectrometerViewModel.IsConnected)
			{
				// The report is only built when the acquisition object is a Linux device; for any
				// other type nothing is written and false is returned.
				var device = spectrometerViewModel.Spectrometer._iAcquisition as Linux;
				if (device != null)
				{
					var controller = new SpectrometerController(device);
					spectrometerViewModel.IsDeviceBusy = true;
					var qcReport = controller.BuildQCReport(false);
					File.WriteAllText(qcFileName, qcReport);
					spectrometerViewModel.IsDeviceBusy = false;
				}
			}

			// True only if this call wrote the report, since any earlier file was deleted above.
			return File.Exists(qcFileName);
		}

		public static bool SaveAndViewSupportFile()
		{
			var bRet = false;
			var supportFileName = DataLocations.Load().SupportFilePath;
			if (File.Exists(supportFileName))
			{
				File.Delete(supportFileName);
			}

			// Success is judged by whether the zip file exists afterwards, not by a result from
			// the zipping call.
			ZippingTools.FastZipDirectory(DataLocations.Load().ErrorsFolder, supportFileName, true, false);
			if (File.Exists(supportFileName))
			{
				bRet = true;
				var folder = Path.GetDirectoryName(supportFileName);
				// Opens the containing folder with the shell so the user can find the zip.
				if (folder != null)
					System.Diagnostics.Process.Start(folder);

			}

			return bRet;
		}
	}
}
