/*
 * Builds Infragistics XamDataGrid field layouts in code for several grids, such as group lists,
 * spectrum-item lists with nested correlation rows, signature lists and sample lists. Each public
 * static method creates a new ObservableCollection, fills one or more FieldLayout objects with
 * Field definitions, and returns the collection for a grid to use. Each Field is matched to a
 * data-item property by its Name, and the order of the list in which fields are declared becomes
 * the order in which they are added to the layout. Nothing is cached between calls: styles, fields
 * and layouts are new objects every time, so a caller can change a returned layout without
 * affecting a layout returned by another call. Within one call, a single Style instance is often
 * assigned to many fields, so changing that style's setters changes every column that uses it. The
 * methods do not depend on each other and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Torratra.DataTypes;

namespace Torratra.Helpers
{
    /// <summary>
    /// Holds only static factory methods and no fields, so a method's result depends only on its
    /// arguments. GetSamplesDataGridLayouts is the only method that takes an argument.
    /// </summary>
    public static class XamDataGridLayouts
    {
        /// <summary>
        /// Get Acquisition DataTypes DataGridLayout for LibraryLibrary Contents.
        /// </summary>
        /// <returns>Acquisition data grid layout</returns>
        public static ObservableCollection<FieldLayout> GetAcquisitionDataGridLayouts()
        {
            // This collection receives the group layout first and the spectrum-item layout second,
            // so a consumer that reads layouts by index sees them in that order.
            ObservableCollection<FieldLayout> layouts = new ObservableCollection<FieldLayout>();

            // Group Layout
            FieldLayout groupLayout = new FieldLayout { Key = "GroupFieldLayout" };
            // Leaves label placement to the grid's default resolution instead of fixing it for
            // this layout.
            groupLayout.Settings.LabelLocation = LabelLocation.Default;
            // Removes the record-selector strip from group rows, so the first declared visible
            // column starts at the row's left edge.
            groupLayout.Settings.RecordSelectorLocation = RecordSelectorLocation.None;

            // Add fields to the group field layout
            foreach (var groupField in new List<Field>
                {
                    new Field
                    {
                        // The visible group columns are GroupName, GroupFilePath, Count and
                        // Spectra, in that order. The other entries are Collapsed, so the layout
                        // knows those properties but gives them no column space. GroupName sets no
                        // AllowEdit, so it follows the grid's default editability, while the other
                        // visible group columns are read-only. Count uses "#,###0": digits are
                        // grouped in thousands and the final 0 forces at least one digit, so
                        // 1234567 shows as 1,234,567 and a zero count shows as 0.
                        Name = "GroupName",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto)
                    },
                    new Field
                    {
                        Name = "GroupFilePath",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "Enabled",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "IsChecked",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Protected",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Local",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Id",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Count",
                        Visibility = Visibility.Visible,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        Format = "#,###0",
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "Description",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Modified",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Spectra",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "ChildIdentifierCounter",
                        Visibility = Visibility.Collapsed
                    },
                })
            {
                // Fields are added one at a time in list order. The list is built inline and is
                // not kept after the loop, so these Field objects are reachable only through
                // groupLayout.
                groupLayout.Fields.Add(groupField);
            }

            // Spectrum Item Layout
            FieldLayout spectrumItemFieldLayout = new FieldLayout { Key = "SpectrumItemFieldLayout" };
            // With CheckOnExpand, whether a spectrum-item row really has child records is settled
            // when the user expands it, not when the row is first drawn.
            spectrumItemFieldLayout.Settings.ExpansionIndicatorDisplayMode =
                ExpansionIndicatorDisplayMode.CheckOnExpand;
            // Records produced by expandable fields get an expansion indicator, so the user opens
            // them on demand instead of seeing them already expanded.
            spectrumItemFieldLayout.FieldSettings.ExpandableFieldRecordExpansionMode =
                ExpandableFieldRecordExpansionMode.ShowExpansionIndicator;
            // Only the fields listed below exist in this layout. A data-item property that is not
            // named in the list gets no column at all, so a new property must be added to the list
            // before it can appear.
            spectrumItemFieldLayout.Settings.AutoGenerateFields = false;
            // Hides the record-selector strip for spectrum-item rows, matching the group layout
            // above.
            spectrumItemFieldLayout.Settings.RecordSelectorLocation = RecordSelectorLocation.None;
            // With Manual evaluation, the grid does not reorder these records itself. The order of
            // the bound items is the order shown, so any sorting has to happen in the source
            // collection.
            spectrumItemFieldLayout.Settings.SortEvaluationMode = SortEvaluationMode.Manual;
            // Sets the outer margin of each data row presenter to zero on all four sides,
            // Thickness(0, 0, 0, 0), so spectrum-item rows add no extra spacing around themselves.
            Style dataRecordPresenterStyle = new Style
            {
                TargetType = typeof(DataRecordPresenter),
                Setters =
                {
                    new Setter(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, 0))
                }
            };
            // Attaches the zero-margin row style to every record that this layout renders.
            spectrumItemFieldLayout.Settings.DataRecordPresenterStyle = dataRecordPresenterStyle;

            // A cell style that only paints the background white. It is assigned to every visible
            // spectrum-item column except Name, and also to the collapsed Correlations field.
            Style backgroundWhiteStyle = new Style
            {
                TargetType = typeof(CellValuePresenter),
                Setters =
                {
                    new Setter(Control.BackgroundProperty, Brushes.White),
                }
            };

            // Uses the same white background plus a left margin of 30, Thickness(30, 0, 0, 0), so
            // the Name cell sits 30 device-independent pixels right of its column edge while the
            // top, right and bottom stay at zero. The background setter is repeated here because
            // this Style sets no BasedOn; without it, the padded cell would not get the white
            // background.
            Style paddingsFromLeftStyle = new Style
            {
                TargetType = typeof(CellValuePresenter),
                Setters =
                {
                    new Setter(Control.BackgroundProperty, Brushes.White),
                    new Setter(FrameworkElement.MarginProperty, new Thickness(30, 0, 0, 0))
                }
            };

            // The visible columns, in list order, are Name, IntTime, MatchScore, SerialNum,
            // AcquireDateTime, Path and Comment; the rest are Collapsed. Because
            // AutoGenerateFields is false, these Collapsed entries are the only way those
            // properties exist in the layout. IntTime and MatchScore use "###0.00": at least one
            // integer digit, exactly two decimals and no group separator, so 1234.5 shows as
            // 1234.50 and 0.5 as 0.50.
            foreach (var spectrumItemField in new List<Field>
                {
                    new Field
                    {
                        // Name and Comment set no AllowEdit, so they follow the grid's default
                        // editability; the other visible spectrum-item columns are read-only. The
                        // AcquireDateTime format puts the dash and colon in quotes so they print
                        // literally instead of being replaced by the current culture's date and
                        // time separators. It gives a four-digit year, a two-digit month and day,
                        // and a 24-hour time with seconds.
                        Name = "Name",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        CellValuePresenterStyle = paddingsFromLeftStyle,
                    },
                    new Field
                    {
                        Name = "Local",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "IsChecked",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Protected",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "IntTime",
                        Visibility = Visibility.Visible,
                        Format = "###0.00",
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        CellValuePresenterStyle = backgroundWhiteStyle,
                    },
                    new Field
                    {
                        Name = "MatchScore",
                        Visibility = Visibility.Visible,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        Format = "###0.00",
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        CellValuePresenterStyle = backgroundWhiteStyle,
                    },
                    new Field
                    {
                        Name = "SerialNum",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        CellValuePresenterStyle = backgroundWhiteStyle,
                    },
                    new Field
                    {
                        Name = "AcquireDateTime",
                        Visibility = Visibility.Visible,
                        Format = "yyyy'-'MM'-'dd HH':'mm':'ss",
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        CellValuePresenterStyle = backgroundWhiteStyle,
                    },
                    new Field
                    {
                        Name = "Path",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        CellValuePresenterStyle = backgroundWhiteStyle,
                    },
                    new Field
                    {
                        Name = "Comment",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        CellValuePresenterStyle = backgroundWhiteStyle,
                    },
                    new Field
                    {
                        Name = "FirstWavenumber",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Calibrated",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "BatchId",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "LotId",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "CasId",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Parent",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Intensities",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "RefIntensities",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "DisplayIntensities",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "FirmwareVersion",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Correlations",
                        Visibility = Visibility.Collapsed,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        CellValuePresenterStyle = backgroundWhiteStyle,
                    },
                    new Field
                    {
                        Name = "AutoInt",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Referencing",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "CalParameters",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Baselined",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "GaussSigma",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "GaussThreshold",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "LaserPwr",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Wavelength",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {

                        Name = "LdTemp",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "PcbTemp",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Averages",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "IntensitiesCount",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Bins",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "LastCalDateTime",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "SourceLibrary",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Id",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "ResolutionFactor",
                        Visibility = Visibility.Collapsed,
                    },
                })
            {
                // Adds each spectrum-item field in declared order, so the list order above is also
                // the default column order.
                spectrumItemFieldLayout.Fields.Add(spectrumItemField);
            }

            //FieldLayout for correlations field
            FieldLayout corellationsFieldLayout = new FieldLayout()
            {
                Key = "CorrelationsFieldLayout",
            };
            corellationsFieldLayout.Settings.RecordSelectorLocation = RecordSelectorLocation.None;
            corellationsFieldLayout.Settings.AutoGenerateFields = false;
            corellationsFieldLayout.Settings.SortEvaluationMode = SortEvaluationMode.Manual;
            corellationsFieldLayout.FieldSettings.ExpandableFieldRecordExpansionMode =
                ExpandableFieldRecordExpansionMode.ShowExpansionIndicator;
            corellationsFieldLayout.Settings.DataRecordPresenterStyle = dataRecordPresenterStyle;

            Style backgroundLightGreenStyle = new Style
            {
                TargetType = typeof(CellValuePresenter),
                Setters =
                {
                    new Setter(Control.BackgroundProperty, Brushes.LightGreen),
                }
            };

            Style paddingsFromLeftStyleCorrelations = new Style
            {
                TargetType = typeof(CellValuePresenter),
                Setters =
                {
                    new Setter(Control.BackgroundProperty, Brushes.LightGreen),
                    new Setter(FrameworkElement.MarginProperty, new Thickness(48, 0, 0, 0))
                }
            };

            foreach (var corrsField in new List<Field>
                {
                    new Field
                    {
                        Name = "Name",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        CellValuePresenterStyle = paddingsFromLeftStyleCorrelations
                    },
                    new Field
                    {
                        Name = "MatchScore",
                        Visibility = Visibility.Visible,
                        Format = "###0.00",
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        CellValuePresenterStyle = backgroundLightGreenStyle
                    },
                    new Field
                    {
                        Name = "SourceLibrary",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        CellValuePresenterStyle = backgroundLightGreenStyle
                    },
                    new Field
                    {
                        Name = "IntTime",
                        Format = "###0.00",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "SerialNum",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "AcquireDateTime",
                        Visibility = Visibility.Collapsed,
                        Format = "yyyy'-'MM'-'dd HH':'mm':'ss",
                    },
                    new Field
                    {
                        Name = "Comment",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        CellValuePresenterStyle = backgroundLightGreenStyle
                    },
                    new Field
                    {
                        Name = "FirstWavenumber",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "AutoInt",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Referencing",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Calibrated",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Baselined",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Path",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        CellValuePresenterStyle = backgroundLightGreenStyle
                    },
                    new Field
                    {
                        Name = "Wavelength",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "FirmwareVersion",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Intensities",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "Local",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Protected",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "IsChecked",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Parent",
                        Visibility = Visibility.Collapsed,
                    },
                    new Field
                    {
                        Name = "DisplayIntensities",
                        Visibility = Visibility.Collapsed,
                    },
                })
            {
                corellationsFieldLayout.Fields.Add(corrsField);
            }

            // The group layout goes into the collection before the spectrum-item layout.
            layouts.Add(groupLayout);
            layouts.Add(spectrumItemFieldLayout);
            // Each call returns a new collection that the caller owns outright.
            return layouts;
        }

        /// <summary>
        /// Get Device Library DataTypes DataGridLayout for LibraryLibrary Contents.
        /// </summary>
        /// <returns>Device Library data grid layout</returns>
        public static ObservableCollection<FieldLayout> GetDeviceLibraryDataGridLayouts()
        {
            // Builds a collection with a single group layout. No layout-level settings are
            // changed, so label placement, record selectors and field generation follow the grid
            // defaults.
            ObservableCollection<FieldLayout> layouts = new ObservableCollection<FieldLayout>();

            // Group Layout
            FieldLayout groupLayout = new FieldLayout { Key = "GroupFieldLayout" };

            foreach (var groupField in new List<Field>
                {
                    new Field
                    {
                        // Enabled and GroupName are the only visible columns, both auto-width and
                        // read-only. Enabled comes first, so it is the leftmost column. Every
                        // other group property is listed as Collapsed, which keeps it hidden.
                        // Count keeps its left alignment while collapsed, so that alignment
                        // applies only if the field is later made visible.
                        Name = "Enabled",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false
                        
                    },
                    new Field
                    {
                        Name = "GroupName",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "GroupFilePath",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "IsChecked",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Protected",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Local",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Count",
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Description",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Modified",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Spectra",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Id",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "ChildIdentifierCounter",
                        Visibility = Visibility.Collapsed
                    },
                })
            {
                // Adds the group fields in declared order, so Enabled comes before GroupName.
                groupLayout.Fields.Add(groupField);
            }

            // The returned collection holds only this one layout.
            layouts.Add(groupLayout);
            return layouts;
        }

        /// <summary>
        /// Get Local Library DataTypes DataGridLayout for LibraryLibrary Contents.
        /// </summary>
        /// <returns>Local Library data grid layout</returns>
        public static ObservableCollection<FieldLayout> GetLocalLibraryDataGridLayouts()
        {
            // Builds the same single-layout structure as the device-library method, with a
            // different choice of visible columns.
            ObservableCollection<FieldLayout> layouts = new ObservableCollection<FieldLayout>();

            // Group Layout
            FieldLayout groupLayout = new FieldLayout { Key = "GroupFieldLayout" };

            foreach (var groupField in new List<Field>
                {
                    new Field
                    {
                        // Enabled is collapsed here, and the visible columns are GroupName and
                        // Count. GroupName sets neither Width nor AllowEdit, so it uses the grid's
                        // default sizing and editability. Count uses "#,###": thousands are
                        // grouped, so 12345 shows as 12,345, but the pattern has no 0 placeholder,
                        // so a count of zero appears as an empty cell rather than 0.
                        Name = "Enabled",
                        Visibility = Visibility.Collapsed
                        
                    },
                    new Field
                    {
                        Name = "GroupName",
                        Visibility = Visibility.Visible
                    },
                    new Field
                    {
                        Name = "GroupFilePath",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "IsChecked",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Protected",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Local",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Count",
                        Format = "#,###",
                        Visibility = Visibility.Visible,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "Description",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Modified",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Spectra",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Id",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "ChildIdentifierCounter",
                        Visibility = Visibility.Collapsed
                    },
                })
            {
                // Adds the group fields in declared order.
                groupLayout.Fields.Add(groupField);
            }

            // The returned collection holds only the group layout.
            layouts.Add(groupLayout);
            return layouts;
        }

        /// <summary>
        /// Get Velvivel Library layouts.
        /// </summary>
        /// <returns>Velvivel Library content layouts</returns>
        public static ObservableCollection<FieldLayout> GetVelvivelLibraryContentsDataGridLayouts()
        {
            // Builds two layouts, spectrum items and then correlations, in the same way as
            // GetLibraryContentsDataGridLayouts. The correlations layouts of the two methods
            // match; the spectrum-item layouts differ only in whether MatchScore and SourceLibrary
            // are visible.
            ObservableCollection<FieldLayout> layouts = new ObservableCollection<FieldLayout>();

            // One white-background cell style, shared by every styled field in both layouts built
            // by this call.
            Style backgroundWhiteStyle = new Style
            {
                TargetType = typeof(CellValuePresenter),
                Setters =
                {
                    new Setter(Control.BackgroundProperty, Brushes.White),
                }
            };

            // Spectrum Item Layout
            FieldLayout spectrumItemFieldLayout = new FieldLayout { Key = "SpectrumItemFieldLayout" };

            // The visible columns are Name, SerialNum, Path and Comment. MatchScore and
            // SourceLibrary keep their width, style and alignment settings but are Collapsed, so
            // changing their Visibility is enough to show them already formatted. This layout sets
            // no AutoGenerateFields, record-selector or sort settings, so those follow the grid
            // defaults, unlike the correlations layout below.
            foreach (var spectrumItemField in new List<Field>
            {
                new Field
                {
                    // Name uses the plain white style with no left margin. Name and Comment set no
                    // AllowEdit, so they follow the grid's editability default, while SerialNum
                    // and Path are read-only.
                    Name = "Name",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "Local",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "IsChecked",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Protected",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "IntTime",
                    Format = "###0.00",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "MatchScore",
                    Format = "###0.00",
                    Visibility = Visibility.Collapsed,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                },
                new Field
                {
                    Name = "SerialNum",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle,
                },
                new Field
                {
                    Name = "AcquireDateTime",
                    Visibility = Visibility.Collapsed,
                    Format = "yyyy'-'MM'-'dd HH':'mm':'ss",
                },
                new Field
                {
                    Name = "SourceLibrary",
                    Visibility = Visibility.Collapsed,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle,
                },
                new Field
                {
                    Name = "Path",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "Comment",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "FirstWavenumber",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Calibrated",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "BatchId",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "LotId",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "CasId",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Parent",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Intensities",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "RefIntensities",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "DisplayIntensities",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "FirmwareVersion",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Correlations",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "AutoInt",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Referencing",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "CalParameters",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Baselined",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "GaussSigma",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "GaussThreshold",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "LaserPwr",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Wavelength",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "LdTemp",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "PcbTemp",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Averages",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "IntensitiesCount",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Bins",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "LastCalDateTime",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Id",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "ResolutionFactor",
                    Visibility = Visibility.Collapsed
                },
            })
            {
                // Adds the spectrum-item fields in declared order.
                spectrumItemFieldLayout.Fields.Add(spectrumItemField);
            }

            //FieldLayout for correlations field
            FieldLayout corellationsFieldLayout = new FieldLayout()
            {
                Key = "CorrelationsFieldLayout",
            };
            // Correlation rows show no record-selector strip.
            corellationsFieldLayout.Settings.RecordSelectorLocation = RecordSelectorLocation.None;
            // Only the correlation fields listed below exist in this layout; an unlisted property
            // gets no column.
            corellationsFieldLayout.Settings.AutoGenerateFields = false;
            // The grid leaves correlation rows in the order of their source collection rather than
            // sorting them itself.
            corellationsFieldLayout.Settings.SortEvaluationMode = SortEvaluationMode.Manual;
            // Expandable fields in correlation rows show an expansion indicator, so they are
            // opened on demand.
            corellationsFieldLayout.FieldSettings.ExpandableFieldRecordExpansionMode =
                ExpandableFieldRecordExpansionMode.ShowExpansionIndicator;

            // The visible columns, in order, are Name, MatchScore, SourceLibrary, Comment and
            // Path, all auto-width, read-only and white; every other entry is Collapsed. Since
            // field generation is off, this layout cannot show a correlation property that is not
            // named here. IntTime and AcquireDateTime keep their formats while collapsed, so if
            // made visible they already appear as ###0.00 and as the year-first 24-hour form.
            foreach (var corrsField in new List<Field>
            {
                new Field
                {
                    // Unlike the spectrum-item Name column, this Name is read-only.
                    Name = "Name",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "MatchScore",
                    Format = "###0.00",
                    Visibility = Visibility.Visible,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "SourceLibrary",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "IntTime",
                    Format = "###0.00",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "SerialNum",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "AcquireDateTime",
                    Visibility = Visibility.Collapsed,
                    Format = "yyyy'-'MM'-'dd HH':'mm':'ss",
                },
                new Field
                {
                    Name = "Comment",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "FirstWavenumber",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "AutoInt",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Referencing",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Calibrated",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "Baselined",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "Path",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "Wavelength",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "FirmwareVersion",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "Intensities",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "Local",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Protected",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "IsChecked",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Parent",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "DisplayIntensities",
                    Visibility = Visibility.Collapsed,
                },
            })
            {
                // Adds the correlation fields in declared order.
                corellationsFieldLayout.Fields.Add(corrsField);
            }

            // The spectrum-item layout is added first and the correlations layout second; a
            // consumer that reads by index sees them in that order.
            layouts.Add(spectrumItemFieldLayout);
            layouts.Add(corellationsFieldLayout);

            // Returns a new collection; this call's shared Style is referenced only from the
            // fields in it.
            return layouts;

        }

        /// <summary>
        /// Get Library Contents layouts.
        /// </summary>
        /// <returns>Library Contents layouts.</returns>
        public static ObservableCollection<FieldLayout> GetLibraryContentsDataGridLayouts()
        {
            // Builds two layouts, spectrum items and then correlations. Only the spectrum-item
            // columns differ from the layouts built by GetVelvivelLibraryContentsDataGridLayouts.
            ObservableCollection<FieldLayout> layouts = new ObservableCollection<FieldLayout>();

            // One white-background cell style, shared by every styled field in both layouts built
            // by this call.
            Style backgroundWhiteStyle = new Style
            {
                TargetType = typeof(CellValuePresenter),
                Setters =
                {
                    new Setter(Control.BackgroundProperty, Brushes.White),
                }
            };

            // Spectrum Item Layout
            FieldLayout spectrumItemFieldLayout = new FieldLayout { Key = "SpectrumItemFieldLayout" };

            // The visible columns, in order, are Name, MatchScore, SerialNum, SourceLibrary, Path
            // and Comment. MatchScore is left-aligned and formatted "###0.00", so 87.456 shows as
            // 87.46. As in the other spectrum-item lists, the rest are Collapsed and no
            // layout-level settings are changed.
            foreach (var spectrumItemField in new List<Field>
            {
                new Field
                {
                    // Name and Comment set no AllowEdit, so they follow the grid's editability
                    // default; the other visible columns are read-only.
                    Name = "Name",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "Local",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "IsChecked",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Protected",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "IntTime",
                    Format = "###0.00",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "MatchScore",
                    Format = "###0.00",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                },
                new Field
                {
                    Name = "SerialNum",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle,
                },
                new Field
                {
                    Name = "AcquireDateTime",
                    Visibility = Visibility.Collapsed,
                    Format = "yyyy'-'MM'-'dd HH':'mm':'ss",
                },
                new Field
                {
                    Name = "SourceLibrary",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle,
                },
                new Field
                {
                    Name = "Path",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "Comment",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "FirstWavenumber",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Calibrated",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "BatchId",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "LotId",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "CasId",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Parent",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Intensities",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "RefIntensities",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "DisplayIntensities",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "FirmwareVersion",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Correlations",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "AutoInt",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Referencing",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "CalParameters",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Baselined",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "GaussSigma",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "GaussThreshold",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "LaserPwr",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Wavelength",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {

                    Name = "LdTemp",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "PcbTemp",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Averages",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "IntensitiesCount",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Bins",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "LastCalDateTime",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Id",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "ResolutionFactor",
                    Visibility = Visibility.Collapsed
                },
            })
            {
                // Adds the spectrum-item fields in declared order.
                spectrumItemFieldLayout.Fields.Add(spectrumItemField);
            }

            //FieldLayout for correlations field
            FieldLayout corellationsFieldLayout = new FieldLayout()
            {
                Key = "CorrelationsFieldLayout",
            };
            // Correlation rows show no record-selector strip.
            corellationsFieldLayout.Settings.RecordSelectorLocation = RecordSelectorLocation.None;
            // Only the listed correlation fields exist in this layout, so a new property needs an
            // entry below before it can appear.
            corellationsFieldLayout.Settings.AutoGenerateFields = false;
            // The grid leaves correlation rows in the order of their source collection rather than
            // sorting them itself.
            corellationsFieldLayout.Settings.SortEvaluationMode = SortEvaluationMode.Manual;
            // Expandable fields in correlation rows show an expansion indicator, so they are
            // opened on demand.
            corellationsFieldLayout.FieldSettings.ExpandableFieldRecordExpansionMode =
                ExpandableFieldRecordExpansionMode.ShowExpansionIndicator;

            // The visible columns are Name, MatchScore, SourceLibrary, Comment and Path, all
            // read-only and white; the other entries are Collapsed.
            foreach (var corrsField in new List<Field>
            {
                new Field
                {
                    // Read-only here, unlike the spectrum-item Name column in this method.
                    Name = "Name",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "MatchScore",
                    Format = "###0.00",
                    Visibility = Visibility.Visible,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "SourceLibrary",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "IntTime",
                    Format = "###0.00",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "SerialNum",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "AcquireDateTime",
                    Visibility = Visibility.Collapsed,
                    Format = "yyyy'-'MM'-'dd HH':'mm':'ss",
                },
                new Field
                {
                    Name = "Comment",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "FirstWavenumber",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "AutoInt",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Referencing",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Calibrated",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "Baselined",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "Path",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    CellValuePresenterStyle = backgroundWhiteStyle
                },
                new Field
                {
                    Name = "Wavelength",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "FirmwareVersion",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "Intensities",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "Local",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Protected",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "IsChecked",
                    Visibility = Visibility.Collapsed
                },
                new Field
                {
                    Name = "Parent",
                    Visibility = Visibility.Collapsed,
                },
                new Field
                {
                    Name = "DisplayIntensities",
                    Visibility = Visibility.Collapsed,
                },
            })
            {
                // Adds the correlation fields in declared order.
                corellationsFieldLayout.Fields.Add(corrsField);
            }

            // The spectrum-item layout comes first and the correlations layout second.
            layouts.Add(spectrumItemFieldLayout);
            layouts.Add(corellationsFieldLayout);

            // Returns a new collection that the caller owns.
            return layouts;

        }


        /// <summary>
        /// Get Operating Procedure DataTypes DataGridLayout for OperationProcedures.
        /// </summary>
        /// <returns>Operating Procedure data grid layout</returns>
        public static ObservableCollection<FieldLayout> GetOperatingProcedureDataGridLayouts()
        {
            // Builds a single group layout for a three-column, single-selection list.
            ObservableCollection<FieldLayout> layouts = new ObservableCollection<FieldLayout>();

            // Group Layout
            FieldLayout groupLayout = new FieldLayout { Key = "GroupFieldLayout" };
            // Keeps the grid's default record-selector placement; the signature, sample, result
            // and library layouts in this file set None instead.
            groupLayout.Settings.RecordSelectorLocation = RecordSelectorLocation.Default;
            // Only one record can be selected at a time; selecting another record replaces the
            // current selection.
            groupLayout.Settings.SelectionTypeRecord = SelectionType.Single;

            // Name, Version and Signed are visible, auto-width and read-only. LevelOneIdStrings,
            // LevelTwoIdStrings and Op are Collapsed, so the layout knows them but gives them no
            // column.
            foreach (var groupField in new List<Field>
                {
                    new Field
                    {
                        // Version and Signed are left-aligned, while Name keeps the grid's default
                        // alignment.
                        Name = "Name",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "Version",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "Signed",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "LevelOneIdStrings",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "LevelTwoIdStrings",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "Op",
                        Visibility = Visibility.Collapsed
                    }
                })
            {
                // Adds the fields in declared order, so Name is the leftmost column.
                groupLayout.Fields.Add(groupField);
            }

            // The returned collection holds only this one layout.
            layouts.Add(groupLayout);
            return layouts;
        }

        /// <summary>
        /// Get Signatures DataTypes DataGridLayout for Operating Procedure Signatures.
        /// </summary>
        /// <returns>Operating Procedure data grid layout</returns>
        public static ObservableCollection<FieldLayout> GetSignaturesDataGridLayouts()
        {
            // Builds a single read-only, single-selection layout for a list of signature entries.
            ObservableCollection<FieldLayout> layouts = new ObservableCollection<FieldLayout>();

            // Group Layout
            FieldLayout groupLayout = new FieldLayout { Key = "GroupFieldLayout" };
            // Signature rows show no record-selector strip.
            groupLayout.Settings.RecordSelectorLocation = RecordSelectorLocation.None;
            // Only one signature record can be selected at a time.
            groupLayout.Settings.SelectionTypeRecord = SelectionType.Single;

            // The visible columns, in order, are Level, Created, UserName, Reason and Comment, all
            // auto-width and read-only; UserGuid is Collapsed. Comment turns off record filtering,
            // so it gets no filter cell while the other visible columns keep the grid's filtering
            // default.
            foreach (var groupField in new List<Field>
            {
                new Field
                {
                    // Level is the only left-aligned column in this layout.
                    Name = "Level",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                },
                new Field
                {
                    Name = "Created",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false
                },
                new Field
                {
                    Name = "UserName",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false
                },
                new Field
                {
                    Name = "Reason",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false
                },
                new Field
                {
                    Name = "Comment",
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    AllowRecordFiltering = false
                },
                new Field
                {
                    Name = "UserGuid",
                    Visibility = Visibility.Collapsed
                }
            })
            {
                // Adds the signature fields in declared order.
                groupLayout.Fields.Add(groupField);
            }

            // The returned collection holds only this one layout.
            layouts.Add(groupLayout);
            return layouts;
        }

        /// <summary>
        /// withResults chooses between two column sets. With the default true, the columns are
        /// Name, LibraryMatch, PredictionMatch, Signed and DateTime; with false, they are Name,
        /// DateTime and SerialNumber.
        /// </summary>
        public static ObservableCollection<FieldLayout> GetSamplesDataGridLayouts(bool withResults = true)
        {
            // The next line uses a nested initializer on Settings. It sets properties on the
            // Settings object the FieldLayout already has rather than assigning a new one: no
            // record selectors and single-record selection.
            ObservableCollection<FieldLayout> layouts = new ObservableCollection<FieldLayout>();
            // Group Layout
            FieldLayout groupLayout = new FieldLayout { Key = "GroupFieldLayout", Settings = { RecordSelectorLocation = RecordSelectorLocation.None, SelectionTypeRecord = SelectionType.Single } };
            // The three result fields are built before the branch but added to the layout only
            // when withResults is true. Their headers come from DataTypesStrings entries, not from
            // the property names. AllowResize lets the user drag each column wider or narrower.
            Field libraryMatch = new Field
            {
                Name = "LibraryMatch",
                Label = DataTypesStrings.Samples_LibraryMatch,
                Visibility = Visibility.Visible,
                Width = new FieldLength(FieldLength.Auto),
                AllowEdit = false,
                AllowResize = true
            };
            // Bound to PredictionMatch, with a header taken from DataTypesStrings.
            Field phase = new Field
            {
                Name = "PredictionMatch",
                Label = DataTypesStrings.Samples_PredictionMatch,
                Visibility = Visibility.Visible,
                Width = new FieldLength(FieldLength.Auto),
                AllowEdit = false,
                AllowResize = true
            };
            // Record filtering is turned off for Signed, so this column gets no filter cell.
            Field signed = new Field
            {
                Name = "Signed",
                Label = DataTypesStrings.Samples_Signed,
                Visibility = Visibility.Visible,
                Width = new FieldLength(FieldLength.Auto),
                AllowEdit = false,
                AllowRecordFiltering = false,
                AllowResize = true
            };
            // Base column list shared by both branches: Name at index 0 and DateTime at index 1.
            var layoutFields = new List<Field>
            {
                new Field
                {
                    // DateTime is a DateTimeField formatted with "G" under CurrentCulture, which
                    // gives the user's culture's short date followed by its long time. Its text
                    // therefore varies by machine, unlike the fixed quoted pattern used by the
                    // AcquireDateTime fields.
                    Name = "Name",
                    Label = DataTypesStrings.Samples_Name,
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    AllowResize = true
                },

                new DateTimeField
                    {
                    Name = "DateTime",
                    Label = DataTypesStrings.Samples_DateTime,
                    Format = "G", 
                    FormatProvider = CultureInfo.CurrentCulture,
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    AllowResize = true
                }
            };

            // Selects which extra columns join the base list.
            if (withResults)
            {
                // InsertRange at index 1 places the three result fields after Name and pushes
                // DateTime from index 1 to index 4, giving Name, LibraryMatch, PredictionMatch,
                // Signed, DateTime.
                layoutFields.InsertRange(1, new List<Field> { libraryMatch, phase, signed });
            }
            else
            {
                // Serial-number column, used only when results are not shown; its header comes
                // from DataTypesStrings and filtering is turned off.
                Field snf = new Field
                {
                    Name = "SerialNumber",
                    Label = DataTypesStrings.Samples_SerialNumber,
                    Visibility = Visibility.Visible,
                    Width = new FieldLength(FieldLength.Auto),
                    AllowEdit = false,
                    AllowRecordFiltering = false,
                    AllowResize = true
                };

                // Add appends after DateTime, giving Name, DateTime, SerialNumber.
                layoutFields.Add(snf);
            }

            // Adds the fields in the final list order, so the chosen branch decides the column
            // order.
            foreach (var groupField in layoutFields)
            {
                groupLayout.Fields.Add(groupField);
            }

            // The returned collection holds only the group layout.
            layouts.Add(groupLayout);
            return layouts;
        }

        /// <summary>
        /// Get Results DataTypes DataGridLayout for Samples.
        /// </summary>
        /// <returns>SampleProperties data grid layout</returns>
        public static ObservableCollection<FieldLayout> GetResultsDataGridLayouts()
        {
            // Builds a single read-only, single-selection layout for a list of results.
            ObservableCollection<FieldLayout> layouts = new ObservableCollection<FieldLayout>();

            // Group Layout
            FieldLayout groupLayout = new FieldLayout { Key = "GroupFieldLayout" };
            // Result rows show no record-selector strip.
            groupLayout.Settings.RecordSelectorLocation = RecordSelectorLocation.None;
            // Only one result record can be selected at a time.
            groupLayout.Settings.SelectionTypeRecord = SelectionType.Single;

            // The visible columns are Name, ResultDetails, ResultScore and SourceLibraryName.
            // Their headers are literal strings set here, or the grid's default when Label is
            // unset, not resource entries as in the samples layout. OriginalSampleGuid,
            // SourceLibraryGuid, Intensities, FirstWavenumber and IntensitiesCount are Collapsed.
            foreach (var groupField in new List<Field>
                {
                    new Field
                    {
                        // Name is the only left-aligned column in this layout.
                        Name = "Name",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                    },
                    new Field
                    {
                        Name = "ResultDetails",
                        Label = "Result Details",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "OriginalSampleGuid",
                        Visibility = Visibility.Collapsed,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "ResultScore",
                        Label = "Result Score",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "SourceLibraryName",
                        Label = "Source Library Name",
                        Visibility = Visibility.Visible,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false
                    },
                    new Field
                    {
                        Name = "SourceLibraryGuid",
                        Visibility = Visibility.Collapsed,
                        Width = new FieldLength(FieldLength.Auto),
                        AllowEdit = false,
                        AllowRecordFiltering = false
                    },
                    new Field
                    {
                        Name = "Intensities",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "FirstWavenumber",
                        Label = "First Wavenumber",
                        Visibility = Visibility.Collapsed
                    },
                    new Field
                    {
                        Name = "IntensitiesCount",
                        Visibility = Visibility.Collapsed
                    },
                })
            {
                // Adds the result fields in declared order.
                groupLayout.Fields.Add(groupField);
            }

            // The returned collection holds only this one layout.
            layouts.Add(groupLayout);
            return layouts;
        }

        /// <summary>
        /// Get Libraries DataTypes DataGridLayout for Samples.
        /// </summary>
        /// <returns>Libraries data grid layout</returns>
        public static ObservableCollection<FieldLayout> GetLibrariesDataGridLayouts()
        {
            // Builds a two-column, single-selection layout for a list of libraries.
            ObservableCollection<FieldLayout> layouts = new ObservableCollection<FieldLayout>();

            // Group Layout
            FieldLayout groupLayout = new FieldLayout { Key = "GroupFieldLayout" };
            // Library rows show no record-selector strip.
            groupLayout.Settings.RecordSelectorLocation = RecordSelectorLocation.None;
            // Only one library record can be selected at a time.
            groupLayout.Settings.SelectionTypeRecord = SelectionType.Single;
            // With field generation off, only Name and Version appear, whatever other properties
            // the bound items have.
            groupLayout.Settings.AutoGenerateFields = false;

            // The fields are collected with separate Add calls instead of a collection
            // initializer; the result is the same declared order.
            List<Field> groupLayoutsFields = new List<Field>();

            // Name binds directly to the item's Name property and is read-only.
            groupLayoutsFields.Add(new Field
            {
                Name = "Name",
                Visibility = Visibility.Visible,
                Width = new FieldLength(FieldLength.Auto),
                AllowEdit = false
            });

            // AlternateBinding reads the value from the nested path Library.Version on each item,
            // so the column shows that nested value instead of a property called Version on the
            // item itself. The Name "Version" still identifies the field within the layout.
            groupLayoutsFields.Add(new Field
            {
                Name = "Version",
                Visibility = Visibility.Visible,
                Width = new FieldLength(FieldLength.Auto),
                AlternateBinding = new Binding("Library.Version"),
                AllowEdit = false,
                HorizontalContentAlignment = HorizontalAlignment.Left,
            });

            // Adds Name before Version, so Name is the leftmost column.
            foreach (var groupField in groupLayoutsFields)
            {
                groupLayout.Fields.Add(groupField);
            }

            // The returned collection holds only the group layout.
            layouts.Add(groupLayout);
            return layouts;
        }
    }
}
