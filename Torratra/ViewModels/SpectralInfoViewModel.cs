using Torratra.DataTypes;
using Torratra.Helpers;

namespace Torratra.ViewModels
{
    /// <summary>
    /// The spectral information window: the details of the spectrum selected last.
    /// </summary>
    public class SpectralInfoViewModel : ViewModelBase
    {
        private SpectrumItem _item;

        /// <summary>
        /// Gets the spectrum shown; null when none is.
        /// </summary>
        public SpectrumItem Item
        {
            get { return _item; }
            private set
            {
                _item = value;
                OnPropertyChanged("Item");
            }
        }

        public void UpdateProperties(SpectrumItem item)
        {
            // Replacing Item raises one change, so bindings to its members refresh together.
            Item = item;
        }

        public void ClearAllProperties()
        {
            // With null, the window shows no spectrum.
            Item = null;
        }
    }
}
