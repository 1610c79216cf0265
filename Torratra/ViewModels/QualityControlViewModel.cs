/*
 * Fetches the QC report from the spectrometer off the UI thread, keeps it in QcReport, and writes
 * it to a text file the user chooses. Building is allowed only while the device is connected and
 * idle. Saving is allowed only once a non-empty report exists.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Torratra.DataTypes;
using Torratra.Helpers;
using Torratra.Records;
using WpfComponents;
using WpfComponents.WpfStrings;

namespace Torratra.ViewModels
{
    /// <summary>
    /// The QC report of the connected spectrometer: built on the device, shown, and saved as a text file named after
    /// the instrument.
    /// </summary>
    public class QualityControlViewModel : ViewModelBase
    {
        private readonly SpectrometerViewModel _spectrometerVm;
        private readonly MessageWindows _messageWindows;
        private string _qcReport;

        public QualityControlViewModel(SpectrometerViewModel spectrometerVm, MessageWindows messageWindows)
        {
            _spectrometerVm = spectrometerVm;
            _messageWindows = messageWindows;
            BuildQcReportCommand = new RelayCommand<object>(BuildQcReport, CanBuildQcReport);
            SaveQcReportCommand = new RelayCommand<object>(SaveQcReport, o => !string.IsNullOrEmpty(QcReport));
        }

        public string QcReport
        {
            get { return _qcReport; }
            private set
            {
                _qcReport = value;
                OnPropertyChanged("QcReport");
            }
        }

        public RelayCommand<object> BuildQcReportCommand { get; private set; }

        public RelayCommand<object> SaveQcReportCommand { get; private set; }

        private bool CanBuildQcReport(object o)
        {
            // Both the spectrometer's own busy flag and the shared IsDeviceBusy are checked, so no
            // build starts while another device operation is running.
            return _spectrometerVm.IsConnected && !_spectrometerVm.Spectrometer.IsBusy && !_spectrometerVm.IsDeviceBusy;
        }

        private async void BuildQcReport(object param)
        {
            // IsDeviceBusy stays true during the fetch, which also disables this command until the
            // fetch finishes.
            _spectrometerVm.IsDeviceBusy = true;
            QcReport = await Task.Run(() => _spectrometerVm.GetQcReport());
            _spectrometerVm.IsDeviceBusy = false;
            // A null or empty report shows a failure message and leaves Save disabled.
            if (string.IsNullOrEmpty(QcReport))
            {
                _messageWindows.MksMessageOkay(WpfInformationStrings.RequestFailed, WpfInformationStrings.QcLogNotLoaded);
            }

            // Asks WPF to re-evaluate CanExecute now, so that Save and Build reflect the new
            // report and the cleared busy flag.
            CommandManager.InvalidateRequerySuggested();
        }

        private void SaveQcReport(object param)
        {
            // The dialog stores the chosen path in RecordHandler.LastSaveFilePath; the file is
            // written only when the returned ERR is not an error.
            if (!new RecordHandler().TextFileDialog(new ERR(false), _spectrometerVm.SerialNumber).IsAnError)
            {
                File.WriteAllText(RecordHandler.LastSaveFilePath, QcReport);
            }
        }
    }
}
