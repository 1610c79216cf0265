// Stands in for Infragistics' DataPresenterBase and XamDataGrid: a WPF DataGrid that shows one DataRecord row for each
// item of DataSource, with the columns of the first FieldLayout made for the items' type (else of the first layout,
// else one for each public property of the items). It keeps its selection (SelectedItems), its active record
// (ActiveDataItem) and raises SelectedItemsChanged and RecordActivated as Infragistics' grid does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter.Events;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]

namespace Infragistics.Windows.DataPresenter
{
    public abstract class DataPresenterBase : ContentControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(DataPresenterBase),
            new PropertyMetadata(null, (d, e) => ((DataPresenterBase)d).OnDataSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));

        public static readonly DependencyProperty ActiveDataItemProperty = DependencyProperty.Register("ActiveDataItem", typeof(object), typeof(DataPresenterBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataPresenterBase)d).OnActiveDataItemChanged(e.NewValue)));

        private readonly DataGrid _grid = new DataGrid
        {
            AutoGenerateColumns = false,
            CanUserAddRows = false,
            CanUserDeleteRows = false,
            SelectionUnit = DataGridSelectionUnit.FullRow
        };

        private List<DataRecord> _records = new List<DataRecord>();
        private List<Field> _fields = new List<Field>();
        private Record _activeRecord;

        protected DataPresenterBase()
        {
            SelectedItems = new SelectedItemHolder(this);
            FieldLayouts.CollectionChanged += (sender, e) => Refill();
            _grid.SelectionChanged += OnGridSelectionChanged;
            _grid.CurrentCellChanged += (sender, e) => ActiveRecord = _grid.CurrentItem as Record;
            Content = _grid;
        }

        public event EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged;

        public event EventHandler<RecordActivatedEventArgs> RecordActivated;

        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>The data item of the active record; setting it activates the record that shows that item.</summary>
        public object ActiveDataItem
        {
            get { return GetValue(ActiveDataItemProperty); }
            set { SetValue(ActiveDataItemProperty, value); }
        }

        public ObservableCollection<FieldLayout> FieldLayouts { get; } = new ObservableCollection<FieldLayout>();

        public FieldLayoutSettings FieldLayoutSettings { get; set; } = new FieldLayoutSettings();

        /// <summary>
        /// In this stub FieldSettings is stored but never read; only
        /// FieldLayoutSettings.SelectionTypeRecord is used. Infragistics' grid, by contrast,
        /// applies these field defaults to its fields.
        /// </summary>
        public FieldSettings FieldSettings { get; set; } = new FieldSettings();

        /// <summary>
        /// In this stub GroupByAreaLocation, SelectedDataItemsScope, CellContainerGenerationMode,
        /// AutoFit and Theme are stored and never read, so setting them changes nothing on screen.
        /// In Infragistics' grid they take effect: AutoFit, for one, sizes the fields to fill the
        /// grid's width, and Theme applies a theme.
        /// </summary>
        public GroupByAreaLocation GroupByAreaLocation { get; set; }

        public SelectedDataItemsScope SelectedDataItemsScope { get; set; }

        public CellContainerGenerationMode CellContainerGenerationMode { get; set; }

        public bool AutoFit { get; set; }

        public string Theme { get; set; }

        /// <summary>The rows, one DataRecord for each item of DataSource, in its order.</summary>
        public IReadOnlyList<Record> Records => _records;

        public SelectedItemHolder SelectedItems { get; }

        /// <summary>The fields that show as columns, in their order.</summary>
        internal IReadOnlyList<Field> VisibleFields => _fields.Where(f => f.Visibility == Visibility.Visible).ToList();

        internal Record ActiveRecord
        {
            get { return _activeRecord; }
            set
            {
                if (value == _activeRecord)
                {
                    return;
                }
                _activeRecord = value;
                if (_grid.CurrentItem != value)
                {
                    _grid.CurrentItem = value;
                }
                ActiveDataItem = (value as DataRecord)?.DataItem;
                if (value != null)
                {
                    RecordActivated?.Invoke(this, new RecordActivatedEventArgs(value));
                }
            }
        }

        public void BringRecordIntoView(Record record)
        {
            _grid.ScrollIntoView(record);
        }

        internal bool IsSelected(Record record) => _grid.SelectedItems.Contains(record);

        internal void Select(Record record, bool selected)
        {
            if (selected == IsSelected(record))
            {
                return;
            }
            if (!selected)
            {
                _grid.SelectedItems.Remove(record);
            }
            else if (_grid.SelectionMode == DataGridSelectionMode.Single)
            {
                _grid.SelectedItem = record;
            }
            else
            {
                _grid.SelectedItems.Add(record);
            }
        }

        /// <summary>Selects or unselects a cell; its record is selected while one of its cells is.</summary>
        internal void Select(Cell cell, bool selected)
        {
            var cells = SelectedItems.Cells.List;
            if (selected == cells.Contains(cell))
            {
                return;
            }
            if (selected)
            {
                cells.Add(cell);
            }
            else
            {
                cells.Remove(cell);
            }
            var recordSelected = cells.Any(c => c.Record == cell.Record);
            if (recordSelected != IsSelected(cell.Record))
            {
                Select(cell.Record, recordSelected);
            }
            else
            {
                SelectedItemsChanged?.Invoke(this, new SelectedItemsChangedEventArgs());
            }
        }

        internal void ClearSelectedCells()
        {
            _grid.UnselectAll();
            SelectedItems.Cells.List.Clear();
        }

        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != _grid)
            {
                return;
            }
            var cells = SelectedItems.Cells.List;
            cells.RemoveAll(c => e.RemovedItems.Contains(c.Record));
            foreach (var record in e.AddedItems.OfType<DataRecord>())
            {
                if (record.Cells.Count > 0 && cells.All(c => c.Record != record))
                {
                    cells.Add(record.Cells[0]);
                }
            }
            SelectedItemsChanged?.Invoke(this, new SelectedItemsChangedEventArgs());
        }

        private void OnDataSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldCollection)
            {
                CollectionChangedEventManager.RemoveHandler(oldCollection, OnDataSourceCollectionChanged);
            }
            if (newSource is INotifyCollectionChanged newCollection)
            {
                CollectionChangedEventManager.AddHandler(newCollection, OnDataSourceCollectionChanged);
            }
            Refill();
        }

        private void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refill();
        }

        private void OnActiveDataItemChanged(object dataItem)
        {
            var record = _records.FirstOrDefault(r => Equals(r.DataItem, dataItem));
            if (record != null || dataItem == null)
            {
                ActiveRecord = record;
            }
        }

        /// <summary>Makes the columns and the rows anew from FieldLayouts and DataSource.</summary>
        private void Refill()
        {
            // In this stub any change of the source collection, even a single added item, makes
            // every record and column anew. Infragistics' grid instead adds or removes the records
            // for the items that changed.
            var items = DataSource?.Cast<object>().ToList() ?? new List<object>();
            var itemType = items.FirstOrDefault()?.GetType();
            var layout = FieldLayouts.FirstOrDefault(l => l.Fields.Count > 0 && itemType != null && l.Fields.All(f => itemType.GetProperty(f.Name) != null))
                         ?? FieldLayouts.FirstOrDefault(l => l.Fields.Count > 0);
            _fields = layout?.Fields.ToList()
                      ?? itemType?.GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => new Field { Name = p.Name }).ToList()
                      ?? new List<Field>();
            var selectionType = layout?.Settings.SelectionTypeRecord ?? FieldLayoutSettings.SelectionTypeRecord;
            _grid.SelectionMode = selectionType == SelectionType.Single ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
            _grid.Columns.Clear();
            foreach (var field in _fields)
            {
                _grid.Columns.Add(field.CreateColumn(itemType?.GetProperty(field.Name)));
            }
            _records = items.Select(item => new DataRecord(this, item, _fields)).ToList();
            _activeRecord = null;
            _grid.ItemsSource = _records;
            OnActiveDataItemChanged(ActiveDataItem);
        }

        /// <summary>The selected records and cells of a data presenter.</summary>
        public class SelectedItemHolder
        {
            private readonly DataPresenterBase _presenter;

            internal SelectedItemHolder(DataPresenterBase presenter)
            {
                _presenter = presenter;
                Cells = new SelectedCellCollection(presenter);
            }

            public IReadOnlyList<Record> Records => _presenter._grid.SelectedItems.OfType<Record>().ToList();

            /// <summary>The selected cells: the first cell of each record that the user selects, and those added.</summary>
            public SelectedCellCollection Cells { get; }
        }
    }

    public class XamDataGrid : DataPresenterBase
    {
    }

    public class SelectedCellCollection : IEnumerable<Cell>
    {
        private readonly DataPresenterBase _presenter;

        internal SelectedCellCollection(DataPresenterBase presenter)
        {
            _presenter = presenter;
        }

        public int Count => List.Count;

        internal List<Cell> List { get; } = new List<Cell>();

        public Cell this[int index] => List[index];

        public void Add(Cell cell)
        {
            _presenter.Select(cell, true);
        }

        public void Clear()
        {
            _presenter.ClearSelectedCells();
        }

        public IEnumerator<Cell> GetEnumerator() => List.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
