namespace WpfComponents.UserControls.Libraries
{
    /// <summary>
    /// The training sets of the training set manager view model: the library manager's view.
    /// </summary>
    public class TrainingSetManagerUc : LibraryManagerUc
    {
    }
}
