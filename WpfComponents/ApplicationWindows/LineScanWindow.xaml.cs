using System.Windows;

namespace WpfComponents.ApplicationWindows
{
    /// <summary>
    /// The line scan stepper window of the line control view model it is given as its DataContext: the stepper's
    /// position, and the direction and steps of the next move, or its way home.
    /// </summary>
    public partial class LineScanWindow : Window
    {
        public LineScanWindow()
        {
            InitializeComponent();
        }
    }
}
