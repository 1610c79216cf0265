using System.Windows;

namespace WpfComponents.BaseWpfDecorators
{
    /// <summary>
    /// The dialog view of <see cref="MessageWindowViewModel" />, which the dialog service finds by name and gives the view
    /// model as its DataContext.
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            InitializeComponent();
        }
    }
}
