namespace Torratra.Helpers
{
   using System.ComponentModel;

   /// <summary>
   /// Base of the view models: property change notification for WPF binding.
   /// </summary>
   public abstract class ViewModelBase : INotifyPropertyChanged
   {
      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Notifies that a property changed; a null or empty name means all of them.
      /// </summary>
      protected void OnPropertyChanged(string propertyName)
      {
         // The ?. reads the handler once, so a subscriber leaving between the check and the call
         // cannot cause a null dereference.
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      /// <summary>
      /// Same as OnPropertyChanged.
      /// </summary>
      protected void OnNamedPropertyChanged(string propertyName)
      {
         OnPropertyChanged(propertyName);
      }
   }
}
