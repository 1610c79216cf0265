/*
 * View model for a stepper-driven line scan stage: it shows step position, direction and step
 * count to the view, and sends step and home requests through the spectrometer's line scan
 * acquisition object. Initialize must run before the view model is used. It builds defaults,
 * creates the two commands gated on the spectrometer view model's shared busy flag, and then reads
 * the device state. Step and Home each set that flag, await the device call and, on success,
 * reread the stepper state so that the shown position and direction follow the hardware.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Controllers;
using Torratra.Helpers;
using Torratra.Processing;
using Torratra.DataTypes;
using Torratra.DataTypes.DeviceFactoryInformation;

namespace Torratra.ViewModels
{
    public class LineControlViewModel : ViewModelBase
    {
        public LineControlViewModel(SpectrometerViewModel spectrometerVM)
        {
            _spectrometerVM = spectrometerVM;
        }

        public void Initialize()
        {
            // InitializeUI must run first so that _rasterState exists before anything reads
            // CurrentStepPosition, whose getter adds the raster's HomeOffset.
            InitializeUI();
            InitializeRelayCommands();
            InitializaState();
        }

        private void InitializeRelayCommands()
        {
            // Both commands can execute only while the spectrometer view model's IsDeviceBusy is
            // false.
            HomeCommand = new RelayCommand<object>(Home, DeviceNotBusy);
            StepCommand = new RelayCommand<object>(Step, DeviceNotBusy);
        }

        private void InitializeUI()
        {
            // This placeholder raster with a zero offset keeps the CurrentStepPosition getter
            // usable until the device's stepper info replaces it.
            _rasterState = new Raster();
            _rasterState.HomeOffset = 0;
            // Holds one display string per AngularDirection value, in the order Enum.GetValues
            // returns them, which is ascending underlying value.
            Directions = new ObservableCollection<string>(Enum.GetValues(typeof(AngularDirection)).Cast<AngularDirection>().Select(x => x.AsString()));
            LinearGuageMinimum = -2000;
            LinearGuageMaximum = 2000;
            CurrentStepPosition = 0;
        }

        private void InitializaState()
        {
            // Replaces the raster with the stepper info reported by the device; Step and Home call
            // this again after each successful move.
            _rasterState = _spectrometerVM.Spectrometer.LineScanAcquisition.StepperInfo();
            CurrentStepPosition = _rasterState.Position;
            // Setting the direction through the property marks it dirty if the device value
            // differs from the current selection.
            SelectedDirection = (int)_rasterState.Direction;
        }

        #region propeties
        public ObservableCollection<string> Directions
        {
            get
            {
                return _directions;
            }
            set
            {
                _directions = value;
                OnPropertyChanged("Directions");
            }
        }

        public int SelectedDirection
        {
            get
            {
                return _selectedDirection;
            }
            set
            {
                // The dirty flag tells Step to send the direction to the device before stepping.
                if (_selectedDirection != value)
                {
                    _directionDirty = true;
                }
                _selectedDirection = value;
                SelectedDirectionName = ((AngularDirection)SelectedDirection).AsString();
                OnPropertyChanged("SelectedDirection");
            }
        }

        public int CurrentStepPosition
        {
            get
            {
                // Returns the stored raw position plus the offset. For example, a raw 150 with
                // HomeOffset -20 reads as 130, so a read after a set differs by the offset.
                return _currentStepPosition + _rasterState.HomeOffset;
            }
            set
            {
                _currentStepPosition = value;
                OnPropertyChanged("CurrentStepPosition");
            }
        }

        public int SelectedSteps
        {
            get
            {
                return _selectedSteps;
            }
            set
            {
                _selectedSteps = value;
                OnPropertyChanged("SelectedSteps");
            }
        }

        public string SelectedDirectionName
        {
            get
            {
                return _selectedDirectionName;
            }
            set
            {
                _selectedDirectionName = value;
                OnPropertyChanged("SelectedDirectionName");
            }
        }

        public int LinearGuageMinimum
        {
            get
            {
                return _linearGuageMinimum;
            }
            set
            {
                _linearGuageMinimum = value;
                OnPropertyChanged("LinearGuageMinimum");
            }
        }

        public int LinearGuageMaximum
        {
            get
            {
                return _linearGuageMaximum;
            }
            set
            {
                _linearGuageMaximum = value;
                OnPropertyChanged("LinearGuageMaximum");
            }
        }
        #endregion

        private bool DeviceNotBusy(object o)
        {
            return !_spectrometerVM.IsDeviceBusy;
        }

        #region commands

        public RelayCommand<object> HomeCommand
        {
            get;
            set;
        }
        public RelayCommand<object> StepCommand
        {
            get;
            set;
        }

        private async void Step(object obj)
        {
            _spectrometerVM.IsDeviceBusy = true;
            ERR e = new ERR(false);
            // The direction is sent only when the selection has changed since the flag was last
            // set, and it always goes to stepper 0.
            if (_directionDirty)
            {
                _spectrometerVM.Spectrometer.LineScanAcquisition.StepperDirection(0, SelectedDirection);
            }
            e = await _spectrometerVM.Spectrometer.LineScanAcquisition.StepperStep(0, SelectedSteps);
            // On an error the state is not reread, so the shown position keeps its value from
            // before the step.
            if (e.IsAnError == false)
            {
                InitializaState();
            }
            _spectrometerVM.IsDeviceBusy = false;
        }

        private async void Home(object obj)
        {
            _spectrometerVM.IsDeviceBusy = true;

            // The result of homing is not checked; the offset move below runs in any case.
            await _spectrometerVM.Spectrometer.LineScanAcquisition.StepperHome(0);

            _spectrometerVM.Spectrometer.LineScanAcquisition.StepperDirection(0, 0);
            // After homing, the stage moves the size of the offset in direction 0. For example,
            // HomeOffset -25 gives 25 steps.
            ERR e = await _spectrometerVM.Spectrometer.LineScanAcquisition.StepperStep(0, Math.Abs(_rasterState.HomeOffset));

            if (e.IsAnError == false)
            {
                InitializaState();
            }

            _spectrometerVM.IsDeviceBusy = false;
        }

        #endregion

        #region fields

        private Raster _rasterState;
        /// <summary>
        /// Starts true so that the first Step sends the selected direction to the device.
        /// </summary>
        private bool _directionDirty = true;
        private bool _isEnabled;
        private SpectrometerViewModel _spectrometerVM;
        private ObservableCollection<string> _directions;
        private int _selectedDirection;
        private int _currentStepPosition;
        private int _linearGuageMinimum;
        private string _selectedDirectionName;
        private int _linearGuageMaximum;
        private int _selectedSteps;
        #endregion
    }
}
