namespace WpfComponents.UserControls.Libraries
{
    /// <summary>
    /// A training set of the training set viewer view model: the library viewer's view.
    /// </summary>
    public class TrainingSetViewerUc : LibraryViewerUc
    {
    }
}
