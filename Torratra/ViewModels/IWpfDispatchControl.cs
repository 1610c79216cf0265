/*
 * Contract for a keyed, configurable control that can be launched and checked before leaving.
 */
namespace Torratra.ViewModels
{
    public interface IWpfDispatchControl
    {
        bool Configure(string key, object dataContext);
        string DispatchKey { get; }
        bool BeforeLaunch();
        int Launch();
        bool CanLeave();
        bool BeforeLeave();
    }
}
