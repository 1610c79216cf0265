using MahApps.Metro.Controls;

namespace WpfComponents.SubWindows
{
    /// <summary>
    /// A window for the content (a user control) that its view model puts in it; the view model is its DataContext.
    /// </summary>
    public class GenericPopupWindow : MetroWindow
    {
        public GenericPopupWindow(object viewModel)
        {
            DataContext = viewModel;
        }
    }
}
