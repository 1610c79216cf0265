/*
 * Exposes a device acquisition state to data binding. Every property except Enabled reads and
 * writes the Value of the matching member on the IAcquisitionState passed to the constructor, and
 * each setter then raises OnPropertyChanged with the property's name so bound views refresh.
 * Enabled is held only in this object. Notifications come only from these setters, so changes made
 * to the state by other code are not announced here.
 */
namespace Torratra.ViewModels.Bridge_View_Models
{
    public class AcquisitionParametersViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Set once by the constructor and never replaced; it holds the device values, so a null
        /// argument fails only when a property is first read or written.
        /// </summary>
        private readonly Instruments.BridgeDevices.State_Objects.IAcquisitionState _acquisitionState;
        private bool _enabled;
        public AcquisitionParametersViewModel(Instruments.BridgeDevices.State_Objects.IAcquisitionState acquisitionState)
        {
            _acquisitionState = acquisitionState;
        }
        // Laser Control
        public int LaserPower
        {
            get { return _acquisitionState.LaserPower.Value; }
            // The name passed must match the property exactly, or bound controls keep the old
            // value; the event fires even when the new value equals the old.
            set { _acquisitionState.LaserPower.Value = value; OnPropertyChanged("LaserPower"); }
        }

        public bool Raster
        {
            get { return _acquisitionState.Raster.Value; }
            set { _acquisitionState.Raster.Value = value; OnPropertyChanged("Raster"); }
        }
        // Acquisitions 
        public bool Referencing
        {
            get { return _acquisitionState.Referencing.Value; }
            set { _acquisitionState.Referencing.Value = value; OnPropertyChanged("Referencing"); }
        }

        public bool Calibrated
        {
            get { return _acquisitionState.Calibrated.Value; }
            set { _acquisitionState.Calibrated.Value = value; OnPropertyChanged("Calibrated"); }
        }

        public bool Baselining
        {
            get { return _acquisitionState.Baselining.Value; }
            set { _acquisitionState.Baselining.Value = value; OnPropertyChanged("Baselining"); }
        }

        public bool AutoIntegration
        {
            get { return _acquisitionState.AutoIntegration.Value; }
            set { _acquisitionState.AutoIntegration.Value = value; OnPropertyChanged("AutoIntegration"); }
        }

        public int InternalAverages
        {
            get { return _acquisitionState.InternalAverages.Value; }
            set { _acquisitionState.InternalAverages.Value = value; OnPropertyChanged("InternalAverages"); }
        }

        public float IntegrationTime
        {
            get { return _acquisitionState.IntegrationTime.Value; }
            set { _acquisitionState.IntegrationTime.Value = value; OnPropertyChanged("IntegrationTime"); }
        }

        public float MaxAutoIntegrationTime
        {
            get { return _acquisitionState.MaxAutoIntegrationTime.Value; }
            set { _acquisitionState.MaxAutoIntegrationTime.Value = value; OnPropertyChanged("MaxAutoIntegrationTime"); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; OnPropertyChanged("Enabled"); }
        }

    }
}
