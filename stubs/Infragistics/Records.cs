// Stands in for Infragistics' records and cells: a DataRecord is one row of a data presenter, showing one data item;
// a Cell is the value of one field in it.
using System.Collections.Generic;
using System.Linq;

namespace Infragistics.Windows.DataPresenter
{
    public abstract class Record
    {
        internal Record(DataPresenterBase dataPresenter)
        {
            DataPresenter = dataPresenter;
        }

        public DataPresenterBase DataPresenter { get; }

        public bool IsActive
        {
            get { return DataPresenter.ActiveRecord == this; }
            set
            {
                if (value)
                {
                    DataPresenter.ActiveRecord = this;
                }
                else if (IsActive)
                {
                    DataPresenter.ActiveRecord = null;
                }
            }
        }

        public bool IsSelected
        {
            get { return DataPresenter.IsSelected(this); }
            set { DataPresenter.Select(this, value); }
        }
    }

    public class DataRecord : Record
    {
        private readonly IReadOnlyList<Field> _fields;
        private List<Cell> _cells;

        internal DataRecord(DataPresenterBase dataPresenter, object dataItem, IReadOnlyList<Field> fields) : base(dataPresenter)
        {
            DataItem = dataItem;
            _fields = fields;
        }

        public object DataItem { get; }

        /// <summary>One cell for each field of the record's layout, in its order.</summary>
        public IReadOnlyList<Cell> Cells => _cells ?? (_cells = _fields.Select(f => new Cell(this, f)).ToList());
    }

    public class Cell
    {
        internal Cell(DataRecord record, Field field)
        {
            Record = record;
            Field = field;
        }

        public DataRecord Record { get; }

        public Field Field { get; }

        public object Value => Field.GetValue(Record.DataItem);

        public bool IsSelected
        {
            get { return Record.DataPresenter.SelectedItems.Cells.Contains(this); }
            set { Record.DataPresenter.Select(this, value); }
        }
    }
}
