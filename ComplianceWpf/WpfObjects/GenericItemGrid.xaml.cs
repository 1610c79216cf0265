/*
 * Hosts one XamDataGrid whose columns come entirely from caller-supplied FieldLayout objects,
 * optionally filled with a data source. Both constructors route through
 * UpdateSignatureDataGridLayout, which resets the grid and applies a fixed set of display and
 * editing settings before installing the layouts.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using System.Collections.ObjectModel;

namespace ComplianceWpf.WpfObjects
{
    public partial class GenericItemGrid : UserControl
    {
        public GenericItemGrid(ObservableCollection<FieldLayout> gridLayout)
        {
            InitializeComponent();
            Resources = Application.Current.Resources;
            UpdateSignatureDataGridLayout(gridLayout);
        }

        /// <summary>
        /// The data source must be assigned after the chained constructor runs, because
        /// UpdateSignatureDataGridLayout sets DataSource to null.
        /// </summary>
        public GenericItemGrid(IEnumerable<object> gridDataSource, ObservableCollection<FieldLayout> gridLayout) : this(gridLayout)
        {
            GenericItemDataGrid.DataSource = gridDataSource;
        }

        /// <summary>
        /// Callers that relayout an existing grid must reassign DataSource afterwards, since it is
        /// cleared here. A null newLayouts makes the foreach throw; an empty collection leaves the
        /// grid with no layouts.
        /// </summary>
        public void UpdateSignatureDataGridLayout(ObservableCollection<FieldLayout> newLayouts)
        {
            // Data and old layouts are detached first so the grid does not try to bind records to
            // layouts that are being removed.
            GenericItemDataGrid.DataSource = null;
            GenericItemDataGrid.FieldLayouts.Clear();

            GenericItemDataGrid.GroupByAreaLocation = GroupByAreaLocation.None;
            GenericItemDataGrid.SelectedDataItemsScope = SelectedDataItemsScope.RecordsOnly;
            GenericItemDataGrid.AutoFit = true;
            GenericItemDataGrid.Theme = "Office2013";
            GenericItemDataGrid.CellContainerGenerationMode = CellContainerGenerationMode.ShareLayout;
            GenericItemDataGrid.FieldSettings = new FieldSettings
            {
                DataItemUpdateTrigger = DataItemUpdateTrigger.OnCellEndEdit,
                CellClickAction = CellClickAction.EnterEditModeIfAllowed,
                ExpandableFieldRecordExpansionMode = ExpandableFieldRecordExpansionMode.ShowExpansionIndicator
            };

            // With AutoGenerateFields off, only fields defined in the supplied layouts appear;
            // nothing is generated from the data items.
            GenericItemDataGrid.FieldLayoutSettings = new FieldLayoutSettings
            {
                AutoFitMode = AutoFitMode.OnlyWithVisibleDefaultFields,
                AutoGenerateFields = false,
                ExpansionIndicatorDisplayMode = ExpansionIndicatorDisplayMode.CheckOnExpand,
                HeaderPrefixAreaDisplayMode = HeaderPrefixAreaDisplayMode.None
            };

            foreach (var layout in newLayouts)
                GenericItemDataGrid.FieldLayouts.Add(layout);

            // Set on the FieldLayoutSettings instance created above, after the layouts are added.
            GenericItemDataGrid.FieldLayoutSettings.AutoArrangeCells = AutoArrangeCells.LeftToRight;
        }
    }
}
