// Stands in for MvvmDialogs' DialogService: shows the window of a view model, found by MvvmDialogs' naming rule
// (the view model XViewModel is shown in the window X, looked for in the view model's assembly, in its own namespace
// first), owned by the window whose DataContext is the owner view model.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace MvvmDialogs
{
    public interface IDialogService
    {
        void Show(INotifyPropertyChanged ownerViewModel, INotifyPropertyChanged viewModel);
    }

    public class DialogService : IDialogService
    {
        public void Show(INotifyPropertyChanged ownerViewModel, INotifyPropertyChanged viewModel)
        {
            var window = (Window)Activator.CreateInstance(FindView(viewModel.GetType()));
            window.DataContext = viewModel;
            var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == ownerViewModel)
                        ?? Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsLoaded)
            {
                window.Owner = owner;
            }
            window.Show();
        }

        private static Type FindView(Type viewModelType)
        {
            var name = viewModelType.Name.EndsWith("ViewModel") ? viewModelType.Name.Substring(0, viewModelType.Name.Length - "ViewModel".Length) : viewModelType.Name;
            return viewModelType.Assembly.GetTypes()
                       .Where(t => t.Name == name && typeof(Window).IsAssignableFrom(t))
                       .OrderBy(t => t.Namespace == viewModelType.Namespace ? 0 : 1)
                       .FirstOrDefault()
                   ?? throw new TypeLoadException($"No window named {name} shows the view model {viewModelType.FullName}.");
        }
    }
}
