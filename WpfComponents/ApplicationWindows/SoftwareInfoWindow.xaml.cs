using System.Windows;

namespace WpfComponents.ApplicationWindows
{
    /// <summary>
    /// The software information window of the software view model it is given as its DataContext: the connected
    /// instrument's model, serial number, library and firmware versions.
    /// </summary>
    public partial class SoftwareInfoWindow : Window
    {
        public SoftwareInfoWindow()
        {
            InitializeComponent();
        }
    }
}
