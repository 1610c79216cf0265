/*
 * Holds a settable close command for a preferences window; its constructor sets up no state.
 */
using System.Windows;
using System.Windows.Input;

using Torratra.Helpers;

namespace Torratra.ViewModels
{
    public class PreferencesWindowViewModel
    {
        public ICommand CloseCommand { get; set; }
        
        
        public PreferencesWindowViewModel()
        {
        }
    }
}
