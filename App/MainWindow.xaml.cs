using System.Windows;
using Torratra.Common;

namespace Torratra {
    public partial class MainWindow : Window {
        public MainWindow() {
            InitializeComponent();
            Title = string.Format("Torratra {0}", GlobalParams.VersionText);
        }
    }
}
