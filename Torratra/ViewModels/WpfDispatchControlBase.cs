namespace Torratra.ViewModels
{
    /// <summary>
    /// A page of the main area as <see cref="Manager.MainAreaDispatch" /> switches to it: its key, the view model it
    /// works on and the index of its page, which <see cref="Launch" /> hands to the main area. Each page says what it
    /// does before it shows and whether it may be left.
    /// </summary>
    public abstract class WpfDispatchControlBase : IWpfDispatchControl
    {
        /// <summary>
        /// The view model of the page.
        /// </summary>
        protected object _dataContext;

        public string DispatchKey { get; private set; }

        /// <summary>
        /// Gets or sets the index of the page in the main area.
        /// </summary>
        public int UcIndex { get; set; }

        /// <summary>
        /// Returns false for a null or empty key, but stores the key and context anyway.
        /// </summary>
        public bool Configure(string key, object dataContext)
        {
            DispatchKey = key;
            _dataContext = dataContext;
            return !string.IsNullOrEmpty(key);
        }

        /// <summary>
        /// Has no side effects. It only returns the page index for the main area.
        /// </summary>
        public int Launch()
        {
            return UcIndex;
        }

        public abstract bool BeforeLaunch();

        public abstract bool CanLeave();

        public abstract bool BeforeLeave();
    }
}
