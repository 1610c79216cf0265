using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Torratra.DataTypes
{
    /// <summary>
    /// A named group of spectra in the spectra workspace (recent acquisitions, averages, a user group or a library).
    /// The grids that show it see its spectra and their <see cref="Count" /> change.
    /// </summary>
    public class SpectrumGroup : INotifyPropertyChanged
    {
        public SpectrumGroup(int id, string groupName, string groupFilePath, bool enabled, bool local)
        {
            Id = id;
            GroupName = groupName;
            GroupFilePath = groupFilePath;
            Enabled = enabled;
            Local = local;
            Description = string.Empty;
            Spectra = new ObservableCollection<SpectrumItem>();
            // Any add, remove or clear raises PropertyChanged for Count, so the grids that show
            // the group update.
            Spectra.CollectionChanged += (sender, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
        }

        /// <summary>
        /// Gets or sets the position of the group in the workspace.
        /// </summary>
        public int Id { get; set; }

        public string GroupName { get; set; }

        public string GroupFilePath { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        public bool Local { get; set; }

        public bool IsChecked { get; set; }

        /// <summary>
        /// Gets or sets whether spectra may not be copied into the group.
        /// </summary>
        public bool Protected { get; set; }

        /// <summary>
        /// Gets or sets whether the group changed since it was loaded or saved.
        /// </summary>
        public bool Modified { get; set; }

        public ObservableCollection<SpectrumItem> Spectra { get; }

        public int Count
        {
            get { return Spectra.Count; }
        }

        /// <summary>
        /// Gets the <see cref="SpectrumItem.Id" /> the next added spectrum gets.
        /// </summary>
        public int ChildIdentifierCounter { get; private set; }

        /// <summary>
        /// Adds a spectrum to the group; the spectrum gets the group as parent and a new id.
        /// </summary>
        public void AddChild(SpectrumItem child)
        {
            // Parent is set before Add, so CollectionChanged handlers already see it.
            child.Parent = this;
            // Ids start at 0 and only grow, so removing or clearing spectra never reuses an id
            // within this group.
            child.Id = ChildIdentifierCounter++;
            Spectra.Add(child);
        }

        public void RemoveChildWithId(int id)
        {
            // ToList takes a snapshot, because removing from the collection while enumerating it
            // throws. Every spectrum with that id is removed; when there is none, nothing happens.
            foreach (var spectrum in Spectra.Where(x => x.Id == id).ToList())
            {
                Spectra.Remove(spectrum);
            }
        }

        public void ClearSpectra()
        {
            // ChildIdentifierCounter is not reset, so later spectra still get fresh ids.
            Spectra.Clear();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
