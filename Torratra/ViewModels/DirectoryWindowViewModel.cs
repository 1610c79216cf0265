/*
 * Holds the state of a dialog that copies spectra into spectrum groups. The view sends its
 * selected groups through SelectionsChangedCommand, which rebuilds CurrentlySelectedItems, and
 * stores an Infragistics selection holder in SpectraToCopy. CopySpectraToGroups then collects
 * spectra from that holder and adds a fresh copy of each to every selected group, except groups
 * with the two reserved names. It clears both inputs at the end. Reading either tab visibility
 * getter also moves SelectedTabIndex as a side effect.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Torratra.DataTypes;
using Torratra.Helpers;

namespace Torratra.ViewModels
{
    public class DirectoryWindowViewModel : ViewModelBase
    {
        private int _selectedTabIndex;

        public DirectoryWindowViewModel() {
            SelectionsChangedCommand = new RelayCommand<object>(SelectionsChanged);
            // Created empty so SelectionsChanged and CopySpectraToGroups can call Clear without a
            // null check; the two group collections are not created here and must be assigned
            // before the visibility getters are read.
            CurrentlySelectedItems = new List<SpectrumGroup>();
        }

        /// <summary>
        /// Replaces the list rather than appending to it. A null or non-IList parameter leaves it
        /// empty, and every element must be a SpectrumGroup or the foreach cast throws
        /// InvalidCastException.
        /// </summary>
        private void SelectionsChanged(object param) {
            var collection = param as System.Collections.IList;

            CurrentlySelectedItems.Clear();
            if (collection != null)
            {
                foreach (SpectrumGroup item in collection) {
                    CurrentlySelectedItems.Add(item);
                }
            }
        }

        /// <summary>
        /// CopySpectraToGroups only reads this as a DataPresenterBase.SelectedItemHolder; any other
        /// value contributes no spectra.
        /// </summary>
        public object SpectraToCopy { get; set; }

        public ObservableCollection<SpectrumGroup> AcquisitionGroups { get; set; }

        public ObservableCollection<SpectrumGroup> LocalLibraryGroups { get; set; }

        public List<SpectrumGroup> CurrentlySelectedItems { get; set; }

        public Visibility AcquisitionTabVisibility {
            get
            {
                if (AcquisitionGroups.Count <= 0) {
                    return Visibility.Collapsed;
                }

                // Reading this getter selects tab 0 whenever acquisition groups exist.
                SelectedTabIndex = 0;
                return Visibility.Visible;
            }

        }

        public Visibility LocalLibraryTabVisibility
        {
            get
            {
                if (LocalLibraryGroups.Count <= 0) {
                    return Visibility.Collapsed;
                }

                // With both collections non-empty, whichever visibility getter the view reads last
                // decides the tab, e.g. reading this one second leaves index 1.
                SelectedTabIndex = 1;
                return Visibility.Visible;
            }
        }

        public int SelectedTabIndex {
            get { return _selectedTabIndex; }
            set {
                _selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
            }
        }

        public RelayCommand<object> SelectionsChangedCommand { get; set; }

        public async void CopySpectraToGroups() {
            var items = new List<SpectrumItem>();
            var spectra = SpectraToCopy as DataPresenterBase.SelectedItemHolder;
            if (spectra != null) {
                SelectedCellCollection cells = spectra.Cells;
                // A single cell may sit on a group row, and then all its spectra are taken, or on
                // one spectrum row.
                if (cells.Count == 1)
                {
                    var group = cells[0].Record.DataItem as SpectrumGroup;
                    if (group != null)
                    {
                        items.AddRange(group.Spectra);
                    }
                    else {
                        items.Add(cells[0].Record.DataItem as SpectrumItem);
                    }
                }
                else
                {
                    // With several cells, only rows whose item is a SpectrumItem are kept and
                    // group rows are dropped; zero cells also land here and add nothing.
                    items.AddRange(cells.Cast<Cell>().Select(t => t.Record.DataItem as SpectrumItem).Where(s => s != null));
                }
            }

            foreach (SpectrumGroup group in CurrentlySelectedItems) {
                // Exact, case-sensitive name match; a matching group gets a message, and the loop
                // waits for it before moving on, while other groups still receive copies.
                if(group.GroupName == "Recent_Acquisitions" || group.GroupName == "Averages")
                {
                    var settings = new MetroDialogSettings()
                    {
                        AnimateShow = true,
                    };

                    await DialogManager.ShowMessageAsync((MetroWindow)Application.Current.MainWindow, "Access Denied", "Cannot Copy Into "+group.GroupName, MessageDialogStyle.Affirmative, settings);
                }
                else
                {
                    // Each target group gets its own new instances, e.g. 3 spectra into 2 groups
                    // creates 6 items.
                    foreach (SpectrumItem spectrum in items.Select(item => new SpectrumItem(item))) {
                        group.AddChild(spectrum);
                    }
                }
            }

            SpectraToCopy = null;
            CurrentlySelectedItems.Clear();
        }
    }
}
