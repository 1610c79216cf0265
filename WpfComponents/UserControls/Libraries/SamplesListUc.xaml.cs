using System.Windows.Controls;
using System.Windows.Input;
using Torratra.Common;
using Torratra.Helpers;

namespace WpfComponents.UserControls.Libraries
{
    /// <summary>
    /// The samples that can be added to a library, filtered by name and date, of the view model it is given as its
    /// DataContext. <see cref="Event" /> is raised on each key and mouse move, to keep the log-off timer from expiring.
    /// </summary>
    public partial class SamplesListUc : UserControl
    {
        public EventSource Event;

        public SamplesListUc()
        {
            InitializeComponent();
            foreach (var layout in XamDataGridLayouts.GetSamplesDataGridLayouts(false))
            {
                SamplesListUc_SamplesGrid.FieldLayouts.Add(layout);
            }

            Event = new EventSource();
        }

        private void SamplesListUc_OnKeyUp(object sender, KeyEventArgs e)
        {
            Event?.Raise();
        }

        private void SamplesListUc_OnMouseMove(object sender, MouseEventArgs e)
        {
            Event?.Raise();
        }
    }
}
