using System.Linq;
using Infragistics.Windows.DataPresenter;
using Torratra.DataTypes;

namespace Torratra.Helpers
{
    /// <summary>
    /// The CanExecute tests that the commands on the spectra grids share.
    /// </summary>
    public class CanExecuteFunctions
    {
        /// <summary>
        /// Whether a grid's selection, as a view hands it to a command (its
        /// <see cref="DataPresenterBase.SelectedItemHolder" />), holds spectra or groups of spectra to work on.
        /// </summary>
        /// <param name="selectedItemHolder">The selection</param>
        /// <param name="singleSelection">Whether the command works on one selected row only</param>
        public bool CanMultiSelectGridExecute(object selectedItemHolder, bool singleSelection = false)
        {
            // Anything but a SelectedItemHolder gives null here and so false. Only selected cells
            // count, not whole selected records.
            var cells = (selectedItemHolder as DataPresenterBase.SelectedItemHolder)?.Cells;
            if (cells == null || cells.Count == 0 || (singleSelection && cells.Count != 1))
            {
                return false;
            }

            // One cell on any other kind of row makes the whole selection unusable.
            return cells.All(cell => cell.Record.DataItem is SpectrumItem || cell.Record.DataItem is SpectrumGroup);
        }
    }
}
