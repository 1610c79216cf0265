/*
 * Contract exposing a bindable command history, its current index, a save index and device
 * response.
 */
using System.Collections.ObjectModel;

namespace Torratra.ViewModels
{
    public interface IServicePortal
    {
        ObservableCollection<string> LastCommands { get; set; }
        string DeviceResponseString { get; set; }
        int LastCommandIndex { get; set; }
        int SaveIndex {get; set; }
    }

}
