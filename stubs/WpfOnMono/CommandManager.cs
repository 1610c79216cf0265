// Stands in, where the build is not on Windows, for WPF's CommandManager (PresentationCore, which Mono lacks): the
// controllers ask it to re-query their commands and must run in the tests under Mono.
namespace System.Windows.Input
{
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested()
        {
            RequerySuggested?.Invoke(null, EventArgs.Empty);
        }
    }
}
