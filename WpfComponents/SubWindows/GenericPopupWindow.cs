using System;
using MahApps.Metro.Controls;

namespace WpfComponents.SubWindows
{
    /// <summary>
    /// A window for the content (a user control) that its view model puts in it; the view model is its DataContext.
    /// It lets go of the content when it closes, so that the view model can put the same content in its next window.
    /// </summary>
    public class GenericPopupWindow : MetroWindow
    {
        public GenericPopupWindow(object viewModel)
        {
            DataContext = viewModel;
        }

        protected override void OnClosed(EventArgs e)
        {
            Content = null;
            base.OnClosed(e);
        }
    }
}
