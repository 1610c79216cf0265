/*
 * Code-behind for a user control that only loads its XAML and takes the application-wide resource
 * dictionary.
 */
using System.Windows;
using System.Windows.Controls;

namespace ComplianceWpf.WpfObjects
{
    /// <summary>
    /// Interaction logic for SampleInfoUc.xaml
    /// </summary>
    public partial class SampleInfoUc : UserControl
    {
        public SampleInfoUc()
        {
            InitializeComponent();
            Resources = Application.Current.Resources;
        }
    }
}
