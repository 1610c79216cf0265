using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Infragistics.Controls.Charts;
using MathNet.Numerics.Interpolation;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.Sample;
using Torratra.Processing;

namespace WpfComponents.BaseWpfDecorators
{
    /// <summary>
    /// The spectra shown on a chart (a <see cref="BaseWpfControls.DataChartsUc" /> or a chart of a window), one line
    /// each, with the check boxes that change how they are shown: overlay, normalise, baseline and the detail pane (the
    /// legend). Changing a box calls the view model's function for it (<see cref="OverlayFunc" />,
    /// <see cref="NormalizeFunc" />, <see cref="BaselineFunc" />), which draws the chart again; without one, the chart
    /// draws its spectra again itself.
    /// </summary>
    public class DataCharts
    {
        private const int BaselineWidth = 115;
        private const int InterpolationSteps = 4;

        private readonly List<ShownSpectrum> _shown = new List<ShownSpectrum>();
        private readonly NumericXAxis _xAxis;
        private readonly NumericYAxis _yAxis;
        private bool _interpolatePeaks;

        public DataCharts() : this(new XamDataChart(), new Legend())
        {
        }

        public DataCharts(XamDataChart chart, Legend legend)
        {
            Chart = chart;
            Legend = legend;
            _xAxis = Chart.Axes.OfType<NumericXAxis>().FirstOrDefault() ?? new NumericXAxis();
            _yAxis = Chart.Axes.OfType<NumericYAxis>().FirstOrDefault() ?? new NumericYAxis();
            foreach (var axis in new Axis[] { _xAxis, _yAxis }.Where(axis => !Chart.Axes.Contains(axis)))
            {
                Chart.Axes.Add(axis);
            }

            OverlayCheckbox = CheckBox("Overlay", () => OverlayFunc);
            NormalizeCheckbox = CheckBox("Normalize", () => NormalizeFunc);
            BaselineCheckBox = CheckBox("Baseline", () => BaselineFunc);
            BaselineCheckBox.Visible = false;
            DetailPaneCheckbox = CheckBox("Details", () => null);
            DetailPaneCheckbox.CheckBoxDecorator.IsChecked = true;
        }

        public XamDataChart Chart { get; }

        /// <summary>
        /// Gets the legend that lists the chart's spectra; the detail pane box shows or hides it.
        /// </summary>
        public Legend Legend { get; }

        public WpfCheckBoxWithLabelDecorator OverlayCheckbox { get; }

        public WpfCheckBoxWithLabelDecorator NormalizeCheckbox { get; }

        public WpfCheckBoxWithLabelDecorator BaselineCheckBox { get; }

        public WpfCheckBoxWithLabelDecorator DetailPaneCheckbox { get; }

        public Func<bool> OverlayFunc { get; set; }

        public Func<bool> NormalizeFunc { get; set; }

        public Func<bool> BaselineFunc { get; set; }

        /// <summary>
        /// Gets or sets whether the lines are drawn through a cubic spline between the points, which shows the shape of
        /// the peaks between them.
        /// </summary>
        public bool InterpolatePeaks
        {
            get { return _interpolatePeaks; }
            set
            {
                _interpolatePeaks = value;
                Redraw();
            }
        }

        public void ClearAllSeries()
        {
            _shown.Clear();
            Chart.Series.Clear();
        }

        public void ClearChartAxes()
        {
            _xAxis.Title = null;
            _yAxis.Title = null;
        }

        /// <summary>
        /// Adds a spectrum, against wavenumbers (from its first wavenumber) or pixels; the chart is cleared first when
        /// <paramref name="clearChart" /> is set.
        /// </summary>
        public void AddSeries(SpectrumItem item, XaxisTitles xaxisTitle, bool clearChart = false)
        {
            if (clearChart)
            {
                ClearAllSeries();
            }

            Add(item.Name, Shown(item.DisplayIntensities, item.Intensities), item.FirstWavenumber, xaxisTitle);
        }

        /// <summary>
        /// Adds a spectrum and the library spectrum that matched it.
        /// </summary>
        public void AddSeries(SpectrumItem parent, CorrelationItem correlation, XaxisTitles xaxisTitle)
        {
            AddSeries(parent, xaxisTitle);
            Add(correlation.Name, Shown(correlation.DisplayIntensities, correlation.Intensities), correlation.FirstWavenumber, xaxisTitle);
        }

        /// <summary>
        /// Shows a spectrum and the library spectra that matched it, in place of what the chart showed.
        /// </summary>
        public void AddSeries(SpectrumItem parent, List<CorrelationItem> correlations)
        {
            ClearAllSeries();
            AddSeries(parent, XaxisTitles.Wavenumbers);
            foreach (var correlation in correlations)
            {
                Add(correlation.Name, Shown(correlation.DisplayIntensities, correlation.Intensities), correlation.FirstWavenumber, XaxisTitles.Wavenumbers);
            }
        }

        public void AddSeries(List<SampleAdapter> samples)
        {
            foreach (var sample in samples)
            {
                Add(sample.Sample.Name, sample.Sample.Intensities, sample.Sample.FirstWavenumber, XaxisTitles.Wavenumbers);
            }
        }

        public void AddSeries(List<LibrarySample> samples)
        {
            foreach (var sample in samples)
            {
                Add(sample.Name, sample.Intensities, sample.FirstWavenumber, XaxisTitles.Wavenumbers);
            }
        }

        public void AddSeries(List<SampleResult> results)
        {
            foreach (var result in results)
            {
                Add(result.Name, result.Intensities, result.FirstWavenumber, XaxisTitles.Wavenumbers);
            }
        }

        /// <summary>
        /// Shows the spectra in place of what the chart showed: all of them when the overlay box is checked, else the
        /// last.
        /// </summary>
        public void OverlayMulti(List<SpectrumItem> items)
        {
            ClearAllSeries();
            foreach (var item in OverlayCheckbox.CheckBoxDecorator.IsChecked ? items : items.Skip(items.Count - 1))
            {
                AddSeries(item, XaxisTitles.Wavenumbers);
            }
        }

        private WpfCheckBoxWithLabelDecorator CheckBox(string text, Func<Func<bool>> function)
        {
            return new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = text },
                CheckBoxDecorator = { OnChecked = () => function()?.Invoke() ?? Redraw() }
            };
        }

        private static List<float> Shown(List<float> displayIntensities, List<float> intensities)
        {
            return displayIntensities != null && displayIntensities.Count > 0 ? displayIntensities : intensities;
        }

        private void Add(string name, List<float> intensities, int firstWavenumber, XaxisTitles xaxisTitle)
        {
            if (intensities == null || intensities.Count == 0)
            {
                return;
            }

            var spectrum = new ShownSpectrum(intensities, xaxisTitle == XaxisTitles.Pixels ? 0 : firstWavenumber);
            _shown.Add(spectrum);
            _xAxis.Title = xaxisTitle.ToString();
            Chart.Series.Add(new ScatterLineSeries
            {
                Title = name,
                ItemsSource = Points(spectrum),
                XMemberPath = nameof(Point.X),
                YMemberPath = nameof(Point.Y),
                Legend = Legend
            });
        }

        private bool Redraw()
        {
            var series = Chart.Series.ToList();
            for (var index = 0; index < series.Count && index < _shown.Count; index++)
            {
                series[index].ItemsSource = Points(_shown[index]);
            }

            return true;
        }

        private List<Point> Points(ShownSpectrum spectrum)
        {
            IEnumerable<double> intensities = spectrum.Intensities.Select(x => (double)x);
            if (BaselineCheckBox.CheckBoxDecorator.IsChecked)
            {
                intensities = SpectralMath.Baseline(spectrum.Intensities, spectrum.Intensities.Count, BaselineWidth).Select(x => (double)x);
            }

            if (NormalizeCheckbox.CheckBoxDecorator.IsChecked)
            {
                intensities = SpectralMath.Normalize(intensities.Select(x => (float)x).ToList());
            }

            var y = intensities.ToArray();
            var x = Enumerable.Range(spectrum.FirstX, y.Length).Select(value => (double)value).ToArray();
            if (!_interpolatePeaks || y.Length < 3)
            {
                return x.Select((value, index) => new Point(value, y[index])).ToList();
            }

            var spline = CubicSpline.InterpolateNaturalSorted(x, y);
            return Enumerable.Range(0, (y.Length - 1) * InterpolationSteps + 1)
                .Select(step => x[0] + (double)step / InterpolationSteps)
                .Select(value => new Point(value, spline.Interpolate(value)))
                .ToList();
        }

        /// <summary>
        /// A spectrum as it was given, kept to draw it again with other settings.
        /// </summary>
        private class ShownSpectrum
        {
            public ShownSpectrum(List<float> intensities, int firstX)
            {
                Intensities = intensities;
                FirstX = firstX;
            }

            public List<float> Intensities { get; }

            public int FirstX { get; }
        }
    }
}
