// Stands in for Infragistics' XamDataChart: a plain control that draws each of its series' points as a line, all
// scaled to the range of the data of all series, with the titles of its first X and Y axes and the ranges' ends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Charts")]

namespace Infragistics.Controls.Charts
{
    public class XamDataChart : Control
    {
        private static readonly Brush[] Palette = { Brushes.RoyalBlue, Brushes.OrangeRed, Brushes.ForestGreen, Brushes.DarkViolet, Brushes.Goldenrod, Brushes.Teal };

        private List<Series> _attached = new List<Series>();

        public XamDataChart()
        {
            ClipToBounds = true;
            Series.CollectionChanged += (sender, e) => OnSeriesChanged();
            Axes.CollectionChanged += (sender, e) =>
            {
                foreach (var axis in Axes)
                {
                    axis.Chart = this;
                }
                InvalidateVisual();
            };
        }

        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();

        public ObservableCollection<Axis> Axes { get; } = new ObservableCollection<Axis>();

        internal static void Redraw(DependencyObject part, DependencyPropertyChangedEventArgs e)
        {
            ((part as Series)?.Chart ?? (part as Axis)?.Chart)?.InvalidateVisual();
        }

        private void OnSeriesChanged()
        {
            var now = Series.ToList();
            foreach (var series in _attached.Except(now))
            {
                series.Chart = null;
                series.Legend?.Shown.Remove(series);
            }
            foreach (var series in now.Except(_attached))
            {
                series.Chart = this;
                series.Legend?.Shown.Add(series);
                if (series.Brush == null)
                {
                    series.Brush = Palette[Series.IndexOf(series) % Palette.Length];
                }
            }
            _attached = now;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(RenderSize));
            var lines = Series.Select(s => new { s.Brush, Points = s.GetPoints().Where(IsFinite).ToList() }).Where(l => l.Points.Count > 0).ToList();
            if (lines.Count == 0)
            {
                return;
            }
            var points = lines.SelectMany(l => l.Points).ToList();
            // Every series is scaled to one range taken from the finite points of all series,
            // whatever axes the chart holds; the real XamDataChart maps each series through the X
            // and Y axes it names and lets an axis set its own minimum and maximum.
            var data = new Rect(new Point(points.Min(p => p.X), points.Min(p => p.Y)), new Point(points.Max(p => p.X), points.Max(p => p.Y)));
            var plot = new Rect(60, 10, Math.Max(1, RenderSize.Width - 70), Math.Max(1, RenderSize.Height - 50));
            Point Map(Point p) => new Point(plot.Left + Scale(p.X, data.Left, data.Width) * plot.Width, plot.Bottom - Scale(p.Y, data.Top, data.Height) * plot.Height);

            var axisPen = new Pen(Foreground ?? Brushes.Black, 1);
            drawingContext.DrawLine(axisPen, plot.BottomLeft, plot.TopLeft);
            drawingContext.DrawLine(axisPen, plot.BottomLeft, plot.BottomRight);
            // Only the two ends of each range are written as labels, plus the titles of the first
            // NumericXAxis and NumericYAxis; the real chart places labels along the length of each
            // of its axes.
            DrawText(drawingContext, data.Left.ToString("G4"), new Point(plot.Left, plot.Bottom + 2));
            DrawText(drawingContext, data.Right.ToString("G4"), new Point(plot.Right - 40, plot.Bottom + 2));
            DrawText(drawingContext, data.Top.ToString("G4"), new Point(2, plot.Bottom - 14));
            DrawText(drawingContext, data.Bottom.ToString("G4"), new Point(2, plot.Top));
            DrawText(drawingContext, Axes.OfType<NumericXAxis>().FirstOrDefault()?.Title?.ToString(), new Point(plot.Left + plot.Width / 2 - 40, plot.Bottom + 20));
            DrawText(drawingContext, Axes.OfType<NumericYAxis>().FirstOrDefault()?.Title?.ToString(), new Point(2, plot.Top + plot.Height / 2));

            foreach (var line in lines)
            {
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    context.BeginFigure(Map(line.Points[0]), false, false);
                    context.PolyLineTo(line.Points.Skip(1).Select(Map).ToList(), true, false);
                }
                geometry.Freeze();
                drawingContext.DrawGeometry(null, new Pen(line.Brush ?? Palette[0], 1), geometry);
            }
        }

        private static bool IsFinite(Point point)
        {
            return !double.IsNaN(point.X) && !double.IsInfinity(point.X) && !double.IsNaN(point.Y) && !double.IsInfinity(point.Y);
        }

        private static double Scale(double value, double start, double length)
        {
            return length > 0 ? (value - start) / length : 0.5;
        }

        private void DrawText(DrawingContext drawingContext, string text, Point origin)
        {
            if (!string.IsNullOrEmpty(text))
            {
                var formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                    11, Foreground ?? Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                drawingContext.DrawText(formatted, origin);
            }
        }
    }

    /// <summary>A series of a chart: its points come from ItemsSource.</summary>
    public abstract class Series : DependencyObject
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Series), new PropertyMetadata(null, XamDataChart.Redraw));

        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush", typeof(Brush), typeof(Series), new PropertyMetadata(null, XamDataChart.Redraw));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(Series),
            new PropertyMetadata(null, (d, e) => ((Series)d).OnItemsSourceChanged(e)));

        public static readonly DependencyProperty LegendProperty = DependencyProperty.Register("Legend", typeof(Legend), typeof(Series),
            new PropertyMetadata(null, (d, e) => ((Series)d).OnLegendChanged((Legend)e.OldValue, (Legend)e.NewValue)));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>The legend that lists this series while it is in a chart.</summary>
        public Legend Legend
        {
            get { return (Legend)GetValue(LegendProperty); }
            set { SetValue(LegendProperty, value); }
        }

        internal XamDataChart Chart { get; set; }

        internal abstract IEnumerable<Point> GetPoints();

        private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyCollectionChanged oldCollection)
            {
                CollectionChangedEventManager.RemoveHandler(oldCollection, OnItemsChanged);
            }
            if (e.NewValue is INotifyCollectionChanged newCollection)
            {
                CollectionChangedEventManager.AddHandler(newCollection, OnItemsChanged);
            }
            Chart?.InvalidateVisual();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Chart?.InvalidateVisual();
        }

        private void OnLegendChanged(Legend oldLegend, Legend newLegend)
        {
            if (Chart != null)
            {
                oldLegend?.Shown.Remove(this);
                newLegend?.Shown.Add(this);
            }
        }
    }

    /// <summary>Points read from the properties XMemberPath and YMemberPath of each item, joined by a line.</summary>
    public class ScatterLineSeries : Series
    {
        public static readonly DependencyProperty XMemberPathProperty = DependencyProperty.Register("XMemberPath", typeof(string), typeof(ScatterLineSeries), new PropertyMetadata(null, XamDataChart.Redraw));

        public static readonly DependencyProperty YMemberPathProperty = DependencyProperty.Register("YMemberPath", typeof(string), typeof(ScatterLineSeries), new PropertyMetadata(null, XamDataChart.Redraw));

        public string XMemberPath
        {
            get { return (string)GetValue(XMemberPathProperty); }
            set { SetValue(XMemberPathProperty, value); }
        }

        public string YMemberPath
        {
            get { return (string)GetValue(YMemberPathProperty); }
            set { SetValue(YMemberPathProperty, value); }
        }

        internal override IEnumerable<Point> GetPoints()
        {
            return (ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Select(item => new Point(Read(item, XMemberPath), Read(item, YMemberPath)));
        }

        private static double Read(object item, string path)
        {
            var value = path == null ? null : item?.GetType().GetProperty(path)?.GetValue(item);
            return value == null ? double.NaN : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }

    public abstract class Axis : DependencyObject
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Axis), new PropertyMetadata(null, XamDataChart.Redraw));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        internal XamDataChart Chart { get; set; }
    }

    public class NumericXAxis : Axis
    {
    }

    public class NumericYAxis : Axis
    {
    }

    /// <summary>Lists the title and brush of each series that names this legend.</summary>
    public class Legend : ItemsControl
    {
        public Legend()
        {
            var entry = new FrameworkElementFactory(typeof(StackPanel));
            entry.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var swatch = new FrameworkElementFactory(typeof(System.Windows.Shapes.Rectangle));
            swatch.SetValue(WidthProperty, 16.0);
            swatch.SetValue(HeightProperty, 3.0);
            swatch.SetValue(MarginProperty, new Thickness(2, 0, 4, 0));
            swatch.SetBinding(System.Windows.Shapes.Shape.FillProperty, new System.Windows.Data.Binding("Brush"));
            var title = new FrameworkElementFactory(typeof(ContentPresenter));
            title.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("Title"));
            entry.AppendChild(swatch);
            entry.AppendChild(title);
            ItemTemplate = new DataTemplate { VisualTree = entry };
            ItemsSource = Shown;
        }

        internal ObservableCollection<Series> Shown { get; } = new ObservableCollection<Series>();
    }
}
