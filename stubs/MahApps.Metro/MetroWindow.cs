// Stands in for MahApps.Metro's MetroWindow: a plain WPF window. A plain window draws its title bar through the
// system, so the minimise and close buttons that the program turns off are only recorded here.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public bool IsMinButtonEnabled { get; set; } = true;

        public bool IsCloseButtonEnabled { get; set; } = true;
    }
}
