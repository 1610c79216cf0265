// Stands in for Infragistics' field layouts: which fields (columns) a data presenter shows, with their labels, widths,
// formats and whether they can be edited. The settings that only tune Infragistics' own look are kept and not used.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Windows.Controls;

namespace Infragistics.Windows.DataPresenter
{
    public class FieldLayout
    {
        public object Key { get; set; }

        public FieldLayoutSettings Settings { get; set; } = new FieldLayoutSettings();

        public FieldSettings FieldSettings { get; set; } = new FieldSettings();

        public List<Field> Fields { get; } = new List<Field>();
    }

    public class Field
    {
        /// <summary>The data item's property that the field shows.</summary>
        public string Name { get; set; }

        public object Label { get; set; }

        public Visibility Visibility { get; set; }

        public FieldLength Width { get; set; }

        public bool? AllowEdit { get; set; }

        public bool? AllowResize { get; set; }

        public bool? AllowRecordFiltering { get; set; }

        public HorizontalAlignment HorizontalContentAlignment { get; set; }

        /// <summary>A .NET format string for the field's values.</summary>
        public string Format { get; set; }

        public IFormatProvider FormatProvider { get; set; }

        public Style CellValuePresenterStyle { get; set; }

        /// <summary>Where set, its path (from the data item) gives the field's value instead of Name.</summary>
        public Binding AlternateBinding { get; set; }

        private string Path => AlternateBinding?.Path?.Path ?? Name;

        internal object GetValue(object dataItem)
        {
            foreach (var name in Path.Split('.'))
            {
                dataItem = dataItem?.GetType().GetProperty(name)?.GetValue(dataItem);
            }
            return dataItem;
        }

        /// <summary>A column showing the field, a check box for a true/false property; it is read-only where AllowEdit is
        /// false or the property can't be set.</summary>
        internal DataGridColumn CreateColumn(PropertyInfo property)
        {
            var readOnly = AllowEdit == false || property?.CanWrite == false;
            var binding = new Binding("DataItem." + Path) { Mode = readOnly ? BindingMode.OneWay : BindingMode.Default };
            if (Format != null)
            {
                binding.StringFormat = "{0:" + Format + "}";
                // A FormatProvider that is not a CultureInfo is ignored here, and the binding then
                // formats in its default culture, unlike Infragistics, whose editors format with
                // any IFormatProvider.
                binding.ConverterCulture = FormatProvider as CultureInfo;
            }
            // Only bool and bool? properties get a check box, and every other type gets a plain
            // text column, unlike Infragistics, which picks an editor by the value's type (dates,
            // numbers and so on).
            var column = property?.PropertyType == typeof(bool) || property?.PropertyType == typeof(bool?)
                ? (DataGridBoundColumn)new DataGridCheckBoxColumn()
                : new DataGridTextColumn();
            column.Header = Label ?? Name;
            column.Binding = binding;
            column.Visibility = Visibility;
            column.Width = Width.ToDataGridLength();
            column.IsReadOnly = readOnly;
            column.CanUserResize = AllowResize != false;
            return column;
        }
    }

    /// <summary>
    /// The stub adds nothing to Field, so a DateTimeField shows its value as text through Format,
    /// unlike Infragistics, whose DateTimeField edits with a date-time editor.
    /// </summary>
    public class DateTimeField : Field
    {
    }

    public enum FieldLengthUnitType
    {
        Auto,
        Pixel,
        Star
    }

    public struct FieldLength
    {
        public FieldLength(double value) : this(value, FieldLengthUnitType.Pixel)
        {
        }

        public FieldLength(double value, FieldLengthUnitType unitType)
        {
            Value = value;
            UnitType = unitType;
        }

        public FieldLength(FieldLength length) : this(length.Value, length.UnitType)
        {
        }

        public static FieldLength Auto => new FieldLength(1, FieldLengthUnitType.Auto);

        public double Value { get; }

        public FieldLengthUnitType UnitType { get; }

        internal DataGridLength ToDataGridLength()
        {
            switch (UnitType)
            {
                case FieldLengthUnitType.Pixel:
                    return new DataGridLength(Value);
                case FieldLengthUnitType.Star:
                    return new DataGridLength(Value, DataGridLengthUnitType.Star);
                default:
                    return DataGridLength.Auto;
            }
        }
    }

    public class FieldLayoutSettings
    {
        public bool? AutoGenerateFields { get; set; }

        /// <summary>Single: one record at a time can be selected.</summary>
        public SelectionType SelectionTypeRecord { get; set; }

        public AutoFitMode AutoFitMode { get; set; }

        public ExpansionIndicatorDisplayMode ExpansionIndicatorDisplayMode { get; set; }

        public HeaderPrefixAreaDisplayMode HeaderPrefixAreaDisplayMode { get; set; }

        public AutoArrangeCells AutoArrangeCells { get; set; }

        public AllowFieldMoving AllowFieldMoving { get; set; }

        public RecordSelectorLocation RecordSelectorLocation { get; set; }

        public LabelLocation LabelLocation { get; set; }

        public SortEvaluationMode SortEvaluationMode { get; set; }

        public Style DataRecordPresenterStyle { get; set; }
    }

    public class FieldSettings
    {
        public bool? AllowGroupBy { get; set; }

        public bool? AllowResize { get; set; }

        public double CellWidth { get; set; }

        public TextAlignment LabelTextAlignment { get; set; }

        public DataItemUpdateTrigger DataItemUpdateTrigger { get; set; }

        public CellClickAction CellClickAction { get; set; }

        public ExpandableFieldRecordExpansionMode ExpandableFieldRecordExpansionMode { get; set; }
    }

    /// <summary>The element of a record, named as the target type of the layouts' styles.</summary>
    public class DataRecordPresenter : Control
    {
    }

    /// <summary>The element of a cell, named as the target type of the fields' styles.</summary>
    public class CellValuePresenter : Control
    {
    }

    public enum GroupByAreaLocation
    {
        None
    }

    public enum SelectedDataItemsScope
    {
        RecordsOnly
    }

    public enum CellContainerGenerationMode
    {
        ShareLayout
    }

    public enum DataItemUpdateTrigger
    {
        OnCellEndEdit
    }

    public enum CellClickAction
    {
        EnterEditModeIfAllowed
    }

    public enum ExpandableFieldRecordExpansionMode
    {
        ShowExpansionIndicator
    }

    public enum AutoFitMode
    {
        OnlyWithVisibleDefaultFields
    }

    public enum ExpansionIndicatorDisplayMode
    {
        CheckOnExpand
    }

    public enum HeaderPrefixAreaDisplayMode
    {
        None
    }

    public enum AutoArrangeCells
    {
        LeftToRight
    }

    public enum AllowFieldMoving
    {
        Yes
    }

    public enum RecordSelectorLocation
    {
        Default,
        None
    }

    public enum LabelLocation
    {
        Default
    }

    public enum SortEvaluationMode
    {
        Manual
    }
}

namespace Infragistics.Windows.Controls
{
    public enum SelectionType
    {
        Default,
        Single
    }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public class SelectedItemsChangedEventArgs : EventArgs
    {
    }

    public class RecordActivatedEventArgs : EventArgs
    {
        public RecordActivatedEventArgs(Record record)
        {
            Record = record;
        }

        public Record Record { get; }
    }
}
