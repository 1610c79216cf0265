/*
 * Forwards right-clicks on a XamDataGrid to a bindable command: OnAttached hooks
 * MouseRightButtonDown, and the handler finds the row under the click, executes RightClickCmd with
 * that row's data item and copies the same item into the context menu's Tag.
 */
using Infragistics.Windows.DataPresenter;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Torratra.Helpers
{
    public class XamDataGridBehaviors : Behavior<XamDataGrid>
    {
        private XamDataGrid Grid => this.AssociatedObject;

        protected override void OnAttached()
        {
            base.OnAttached();
            Grid.MouseRightButtonDown += Grid_RightClick;
        }

        public ICommand RightClickCmd
        {
            get { return (ICommand)GetValue(RightClickCmdProperty); }
            set { SetValue(RightClickCmdProperty, value); }
        }
        public static readonly DependencyProperty RightClickCmdProperty = DependencyProperty.Register("RightClickCmd", typeof(ICommand), typeof(XamDataGridBehaviors), null);


        private void Grid_RightClick(object sender, MouseButtonEventArgs e)
        {
            // When the clicked element's DataContext is not a DataRecord, the as-cast yields null,
            // so both the command and the Tag receive null.
            DataRecord record = ((FrameworkElement)e.OriginalSource).DataContext as DataRecord;
            RightClickCmd?.Execute(record?.DataItem);
            if (Grid.ContextMenu != null)
                Grid.ContextMenu.Tag = record?.DataItem; // the grid's right-click menu acts on this row's item
        }
    }
}
