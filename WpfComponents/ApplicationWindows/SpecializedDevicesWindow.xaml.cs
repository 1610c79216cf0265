using System.Windows;

namespace WpfComponents.ApplicationWindows
{
    /// <summary>
    /// The specialized devices window over the main view model it is given as its DataContext: the settings of the
    /// device its SpecializedDevicesVm edits (DRS, profiler or dual stepper), saved by the main view model's command.
    /// </summary>
    public partial class SpecializedDevicesWindow : Window
    {
        public SpecializedDevicesWindow()
        {
            InitializeComponent();
        }
    }
}
