using System.Windows.Input;
using MahApps.Metro.Controls;
using Torratra.Common;

namespace WpfComponents.SubWindows
{
    /// <summary>
    /// The acquisition window of the samples view model it is given as its DataContext: the operating procedure, the
    /// sample name and the lot, batch and container identifiers (each can be filled from a scanned barcode), and the
    /// acquire button.
    /// </summary>
    public partial class AcquisitionWindow : MetroWindow
    {
        public EventSource Event;

        public AcquisitionWindow()
        {
            InitializeComponent();
            Event = new EventSource();
        }

        private void AcquisitionWindow_OnKeyUp(object sender, KeyEventArgs e)
        {
            Event?.Raise();
        }

        private void AcquisitionWindow_OnMouseMove(object sender, MouseEventArgs e)
        {
            Event?.Raise();
        }
    }
}
