using System.Collections.Generic;
using System.Linq;
using Infragistics.Windows.DataPresenter;

namespace Torratra.Helpers
{
    /// <summary>
    /// Turns a grid's selection, as a view hands it to a command, into the items it shows.
    /// </summary>
    public static class ConvertViewItems
    {
        /// <summary>
        /// Returns the data items of type <typeparamref name="T" /> of the records selected in a grid (its
        /// <see cref="DataPresenterBase.SelectedItemHolder" />: the selected records and the records of the selected
        /// cells), each once, in order; an empty list for anything else.
        /// </summary>
        public static List<T> CellConvertor<T>(this object selectedItemHolder)
        {
            // Never returns null: anything that is not a selection gives an empty list.
            var holder = selectedItemHolder as DataPresenterBase.SelectedItemHolder;
            if (holder == null)
            {
                return new List<T>();
            }

            // Records come before cells. Distinct lists a row picked as a record and again through
            // two of its cells only once. Rows that are not DataRecords, and items not of type T,
            // drop out.
            return holder.Records.Concat(holder.Cells.Select(cell => cell.Record))
                .OfType<DataRecord>()
                .Select(record => record.DataItem)
                .OfType<T>()
                .Distinct()
                .ToList();
        }
    }
}
