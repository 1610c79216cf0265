/*
 * Code-behind for a user control that shows any sequence of objects in its signatures XamDataGrid.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Torratra.Common;
using Controllers;
using Infragistics.Windows.DataPresenter;

namespace ComplianceWpf.WpfObjects
{
    public partial class SignaturesItemGrid : UserControl
    {
        public SignaturesItemGrid()
        {
            InitializeComponent();
            Resources = Application.Current.Resources;
        }

        /// <summary>
        /// The chained constructor loads the XAML first, so the named grid exists before its
        /// DataSource is set.
        /// </summary>
        public SignaturesItemGrid(IEnumerable<object> gridDataSource) : this()
        {
            SignaturesItemGrid_SignaturesGrid.DataSource = gridDataSource;
        }
    }
}
