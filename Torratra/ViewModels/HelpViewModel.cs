/*
 * Backs the help and about views. Init fills the display strings, website link and brand from
 * GlobalParams and resource strings, and creates two commands. The support command gathers logs in
 * the background, builds a support file and reports the outcome in a message window. The website
 * command opens the stored link through the shell. The SpectrometerViewModel passed in is used
 * only to fetch device and QC logs.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Torratra.Common;
using WpfComponents;
using WpfComponents.WpfStrings;
using Torratra.Helpers;

namespace Torratra.ViewModels
{
    public class HelpViewModel : ViewModelBase
    {
        private Visibility _supportRequestVisibility;
        private Visibility _aboutVisibility;
        /// <summary>
        /// Used only as the argument to the two SupportController log calls.
        /// </summary>
        private readonly SpectrometerViewModel _spectrometerVm;
        private string _versionText;
        private readonly MessageWindows _messageWindows;
        private string _websiteLink;
        private string _copyrightText;
        private string _visitWebsiteText;
        private string _aboutWindowTitle;
        private string _softwareBrand;
        private bool _velvivelLogo;

        public HelpViewModel(SpectrometerViewModel spectrometerViewModel, MessageWindows messageWindows) {
            _spectrometerVm = spectrometerViewModel;
            _messageWindows = messageWindows;
            Init();
        }

        public Visibility SupportRequestVisibility {
            get { return _supportRequestVisibility; }
            set {
                _supportRequestVisibility = value;
                OnPropertyChanged("SupportRequestVisibility");
            }
        }

        public Visibility AboutVisibility {
            get { return _aboutVisibility; }
            set {
                _aboutVisibility = value;
                OnPropertyChanged("AboutVisibility");
            }
        }

        public string VersionText {
            get { return _versionText; }
            set {
                _versionText = value;
                OnPropertyChanged("VersionText");
            }
        }

        public string WebsiteLink {
            get { return _websiteLink; }
            set {
                _websiteLink = value;
                OnPropertyChanged("WebsiteLink");
            }
        }

        public string CopyrightText {
            get { return _copyrightText; }
            set {
                _copyrightText = value;
                OnPropertyChanged("CopyrightText");
            }
        }

        public string VisitWebsiteText {
            get { return _visitWebsiteText; }
            set {
                _visitWebsiteText = value;
                OnPropertyChanged("VisitWebsiteText");
            }
        }

        public string AboutWindowTitle {
            get { return _aboutWindowTitle; }
            set {
                _aboutWindowTitle = value;
                OnPropertyChanged("AboutWindowTitle");
            }
        }

        public string SoftwareBrand {
            get { return _softwareBrand; }
            set {
                _softwareBrand = value;
                OnPropertyChanged("SoftwareBrand");
            }
        }

        public bool VelvivelLogo {
            get { return _velvivelLogo; }
            set {
                _velvivelLogo = value;
                OnPropertyChanged("VelvivelLogo");
            }
        }

        public RelayCommand<object> SupportRequestCommand { get; set; }

        public RelayCommand<object> LaunchWebsiteLinkCommand { get; set; }

        /// <summary>
        /// Called from the constructor, so both commands exist before the view binds to them.
        /// </summary>
        private void Init() {
            SupportRequestCommand = new RelayCommand<object>(InitiateSupportRequest);
            LaunchWebsiteLinkCommand = new RelayCommand<object>(LaunchWebsiteLink);
            SupportRequestVisibility = Visibility.Visible;
            AboutVisibility = Visibility.Visible;
            VersionText = GlobalParams.VersionText;
            CopyrightText = WpfInformationStrings.CopyrightText;
            VisitWebsiteText = WpfInformationStrings.VisitOurWebsite;
            AboutWindowTitle = WpfInformationStrings.AboutWindowTitle;
            // The flag in GlobalParams picks the logo, URL and brand together. Both branches set
            // all three, so none is left unset.
            if (GlobalParams.IsVelvivel) {
                VelvivelLogo = true;
                WebsiteLink = WpfInformationStrings.VelvivelUrl;
                SoftwareBrand = WpfInformationStrings.MiraCal;
            }
            else {
                VelvivelLogo = false;
                SoftwareBrand = WpfInformationStrings.Peak;
                WebsiteLink = WpfInformationStrings.CymenexUrl;
            }
        }

        /// <summary>
        /// The steps run in a fixed order: a local log check, a device log download, then a QC
        /// load. Each is awaited, so the next starts only after the previous one finishes.
        /// </summary>
        private async void InitiateSupportRequest(object param) {
            var saved = false;
            // True when either local log file exists; DataLocations.Load() is called once for each
            // path.
            var local = File.Exists(DataLocations.Load().SoftwareLogFilePath) ||
                        File.Exists(DataLocations.Load().NlogFilePath);
            bool vCommLog = false;
            // Runs the download off the UI thread; the captured local is read only after the await
            // completes.
            await Task.Run(() =>
            {
                vCommLog = SupportController.DownloadDeviceLogs(_spectrometerVm);
            });
            bool qcLog = false;
            await Task.Run(()=>
            {
                qcLog = SupportController.LoadQcInformation(_spectrometerVm);
            });
            // All three flags are already computed, so the non-short-circuit | gives the same
            // result as ||. Example: no local logs and a failed device download, but a successful
            // QC load, still saves the file.
            if (local | vCommLog | qcLog) {
                saved = SupportController.SaveAndViewSupportFile();
            }
            var action = WpfInformationStrings.RequestSuccessful;
            var message = WpfInformationStrings.PleaseSendToSs;
            // On success the message names what is missing. Example: vCommLog false and qcLog true
            // appends only the device-log line, after a blank line.
            if (saved) {
                if (!vCommLog) {
                    message = String.Format("{0}\n\n{1}", message,WpfInformationStrings.DeviceLogNotLoaded);
                }
                if (!qcLog) {
                    message = String.Format("{0}\n\n{1}", message, WpfInformationStrings.QcLogNotLoaded);
                }
            }
            else {
                // Covers both no source found and SaveAndViewSupportFile returning false.
                action = WpfInformationStrings.RequestFailed;
                message = WpfInformationStrings.FilesNotDetected;
            }
            _messageWindows.CymenexMessageOkay(action, message, "");
        }

        private void LaunchWebsiteLink(object param) {
            // Process.Start hands the URL string to the shell. Any exception is logged and
            // swallowed, so a failed launch leaves the window running.
            try {
                System.Diagnostics.Process.Start(WebsiteLink);
            }
            catch (Exception e) {
                SystemLogger.Exception("HelpViewModel", "LaunchWebsiteLink", e);
            }
        }
    }
}
