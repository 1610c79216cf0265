/*
 * Drives a sample's results view: it builds a results user control bound to itself, exposes the
 * sample's identification results and a one-item verification list, and configures the chart
 * inside that control. The chart is redrawn from the currently selected results at construction,
 * whenever SelectedSamplesChangedCommand reports a new selection, and whenever the chart view
 * model calls its overlay callback. Each redraw copies the selected results, optionally adds the
 * sample's own baseline-processed spectrum, normalizes every copy and adds them all as series.
 * InitUi must run before UpdateChart because UpdateChart reads ResultsUserControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.DataTypes;
using Torratra.DataTypes.Sample;

namespace ComplianceWpf.ViewModels
{
	public class SampleResultsViewModel : Torratra.Helpers.ViewModelBase
	{
		private readonly Sample _sample;
		private WpfComponents.BaseWpfDecorators.WpfCheckBoxWithLabelDecorator _overlaySampleDecorator;
		/// <summary>
		/// Results currently charted; stays null when the sample has no results, which makes
		/// UpdateChart draw nothing.
		/// </summary>
		private List<SampleResult> _selectedResults;

		public SampleResultsViewModel(Sample sample)
		{
			_sample = sample;

			InitUi();

			InitRelayCommands();

			// Draws the default selection that InitUi picked, the first result, so the chart is
			// not empty on open.
			UpdateChart();
		}

		public Torratra.Helpers.RelayCommand<object> SelectedSamplesChangedCommand { get; set; }
		public WpfComponents.BaseWpfControls.CymenexCheckBoxWithLabel OverlayCheckbox { get; private set; }
		public WpfComponents.BaseWpfControls.DataChartsUc ResultsDataChart { get; private set; }
		public WpfComponents.UserControls.Info.SampleResultsUc ResultsUserControl { get; private set; }
		public string VerificationText { get; private set; }
		public string IdentificationText { get; private set; }

		public List<SampleResult> IdentificationResults { get; set; }

		public List<SampleAdapter> VerificationResult { get; set; }

		public bool VerificationVisible
		{
			// The verification section is shown only when the sample carries a p-value result.
			get { return _sample.PValueResult != null; }
		}

		public bool IdentificationVisible
		{
			get { return _sample.Results.Any(); }
		}

		private void InitUi()
		{
			ResultsUserControl = new WpfComponents.UserControls.Info.SampleResultsUc
			{
				DataContext = this
			};

			IdentificationResults = _sample.Results;

			VerificationResult = new List<SampleAdapter>();
			// Wraps the sample in a single-item list so it can be bound like a table row.
			VerificationResult.Add(new SampleAdapter(_sample, null, null));

		    VerificationText = ComplianceWpf.Resources.SampleInfoStrings.Verification;
		    IdentificationText = ComplianceWpf.Resources.SampleInfoStrings.Identification;

		    ResultsUserControl.ResultsDataChart.ViewModel.DetailPaneCheckbox.Visible = false;

		    ResultsUserControl.ResultsDataChart.ViewModel.OverlayCheckbox.TextDecorator.Text =
                ComplianceWpf.Resources.SampleInfoStrings.OverlaySample;
		    // Hands UpdateChart to the chart view model as its overlay callback, so the chart can
		    // request a redraw itself.
		    ResultsUserControl.ResultsDataChart.ViewModel.OverlayFunc = UpdateChart;

		    ResultsUserControl.ResultsDataChart.ViewModel.NormalizeCheckbox.Visible = false;


		    _overlaySampleDecorator = new WpfComponents.BaseWpfDecorators.WpfCheckBoxWithLabelDecorator
		    {
		        TextDecorator =
		        {
		            Text = ComplianceWpf.Resources.SampleInfoStrings.OverlaySample
		        }
		    };

		    OverlayCheckbox = new WpfComponents.BaseWpfControls.CymenexCheckBoxWithLabel {Width = 120, Margin = new System.Windows.Thickness(0)};

			// Only a non-empty result list gets a default selection.
			if (_sample.Results?.Count > 0)
			{
				_selectedResults = new List<SampleResult>() { _sample.Results?[0] };
			}
		}

		private void InitRelayCommands()
		{
			SelectedSamplesChangedCommand = new Torratra.Helpers.RelayCommand<object>(SelectedSamplesChanged);
		}

		private bool UpdateChart()
		{
			// Clears existing series first so a redraw replaces the chart rather than stacking
			// series.
			ResultsUserControl.ResultsDataChart.ViewModel.ClearAllSeries();

			if (_selectedResults != null && _selectedResults.Any())
			{
				var overlay = ResultsUserControl.ResultsDataChart.ViewModel.OverlayCheckbox.CheckBoxDecorator.IsChecked;

				var chartResults = new List<SampleResult>();

				// Builds new SampleResult objects so the normalization below replaces Intensities
				// on these copies and leaves the selected results' own lists untouched.
				_selectedResults.ForEach(x => chartResults.Add(new SampleResult
				{
                    Name = x.Name,
				    Intensities = x.Intensities,
				    FirstWavenumber = x.FirstWavenumber
				}));

                
				if (overlay)
				{
				    var overlaySample = new SampleResult
				    {
				        Intensities = _sample.Intensities,
				        FirstWavenumber = _sample.FirstWavenumber,
				        Name = _sample.Name
				    };

                    var si = _sample.ToSpectrumItem();
                    // Replaces the raw intensities with the baseline output computed from the
                    // sample's spectrum item.
                    overlaySample.Intensities = Torratra.Processing.SpectralMath.Baseline(si, si.IntensitiesCount, 115);
				    chartResults.Add(overlaySample);
				}

                //Normalize all intensities
				chartResults.ForEach(x => x.Intensities = Torratra.Processing.SpectralMath.Normalize(x.Intensities).Select(y => (float)y).ToList());

                ResultsUserControl.ResultsDataChart.ViewModel.AddSeries(chartResults);

			}

			// Always returns true, whether or not anything was drawn.
			return true;
		}

		private void SelectedSamplesChanged(object param)
		{
			// Replaces the selection with a fresh list built from the converted command parameter,
			// then redraws.
			_selectedResults = new List<SampleResult>();
			_selectedResults.AddRange(Torratra.Helpers.ConvertViewItems.CellConvertor<SampleResult>(param));
			UpdateChart();
		}
    }
}
