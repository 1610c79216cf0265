/*
 * Drives the library manager screen. The full constructor builds the viewer and manager user
 * controls and their view models, and shares one data chart and one sample grid between this view
 * model and the viewer. Grid selection commands set the current-sample fields that UpdateChart
 * draws. Library commands defer to the base class, then switch the main area to the edit or select
 * screen.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Torratra.DataTypes.Library;
using Torratra.Common;
using Controllers;

using Infragistics.Windows.DataPresenter;
using MvvmDialogs;
using Torratra.Helpers;
using Torratra.ViewModels.LibraryViewModels;
using GalaSoft.MvvmLight.Ioc;
using Torratra.ViewModels.Manager;
using WpfComponents;
using WpfComponents.UserControls.Libraries;

namespace Torratra.ViewModels
{
	public class LibraryManagerViewModel : LibraryViewModelBase
	{
		public RelayCommand<object> SelectedLibrarySamplesChangedCommand { get; set; }
		public RelayCommand<object> RightClickSelectionChangedCommand { get; set; }
		#region constructors

		/// <summary>
		/// The parameterless constructor builds nothing, so ManagerUc, ViewerUc, the chart, the
		/// grid and the commands stay unset unless the three-argument constructor is used.
		/// </summary>
		[PreferredConstructor]
		public LibraryManagerViewModel()
		{
			
		}
		public LibraryManagerViewModel(
			MessageWindows messageWindows,
			IDialogService dialogService,
			bool engJson) : base(messageWindows, dialogService, engJson)
		{
			var viewerUc = new LibraryViewerUc();

			var managerVm = new LibraryManagerVm(messageWindows, dialogService)
			{
				EngineeringMode = EngineeringMode
			};

			ManagerUc = new LibraryManagerUc { DataContext = managerVm };

			BaselineData = false;

			// The chart is taken from the viewer control before the viewer view model is built,
			// because LibraryViewerVm is given the chart's ViewModel.
			LibrarySampleDataChart = viewerUc.DataChart;
			LibrarySampleDataChart.ViewModel.NormalizeCheckbox.Visible = false;
			LibrarySampleDataChart.ViewModel.OverlayCheckbox.Visible = false;
			LibrarySampleDataChart.ViewModel.OverlayCheckbox.CheckBoxDecorator.IsChecked = true;
			// Overlay changes call UpdateChart, the same method the selection handlers use, so the
			// overlay checkbox, forced on and hidden above, redraws through one path.
			LibrarySampleDataChart.ViewModel.OverlayFunc = UpdateChart;

			var viewerVm = new LibraryViewerVm(messageWindows, dialogService, LibrarySampleDataChart.ViewModel);

			viewerUc.DataContext = viewerVm;
			// Both the viewer view model and this class hold the viewer's grid, so selection and
			// activation act on the same records.
			viewerVm.LibrarySampleDataGrid = viewerUc.DataGrid;


			SelectedLibrarySamplesChangedCommand =
				new RelayCommand<object>(SelectedLibrarySamplesChanged);
			RightClickSelectionChangedCommand =
				new RelayCommand<object>(RightClickSelectionChanged);



			LibrarySampleDataGrid = viewerUc.DataGrid;

			ViewerUc = viewerUc;

			// Closing the samples list returns to the LibraryEdit screen.
			var vm = new SamplesListVm() { CloseTarget = "LibraryEdit" };
			SamplesUc = new SamplesListUc { DataContext = vm };
		}

		#endregion

		protected override ILibraryController Controller => ComplianceController.Singleton().LibraryController;

		#region CommandBindings

		private void SelectedLibrarySamplesChanged(object param)
		{
			if (param != null)
			{
				// The parameter is converted into LibrarySample items; when the result is empty,
				// _currentSample keeps its earlier value while the chart is still redrawn.
				_currentSamples = ConvertViewItems.CellConvertor<LibrarySample>(param);

				if (_currentSamples.Any())
				{
					_currentSample = _currentSamples.First();
				}

				UpdateChart();
			}

			// Raised even when param is null so the delete button state is re-read after every
			// selection event.
			OnNamedPropertyChanged(nameof(DeleteSelectedEnabled));
		}

		private void RightClickSelectionChanged(object param)
		{
			// The right-clicked item replaces the whole selection; a null param leaves it empty
			// and skips the chart redraw.
			_currentSamples.Clear();
			if (param != null)
			{
				_currentSample = param as LibrarySample;
				_currentSamples.Add(_currentSample);
				UpdateChart();
			}

			OnNamedPropertyChanged(nameof(DeleteSelectedEnabled));
		}

		#endregion

		#region view layout controls

		public override void InitiateData()
		{
			// ClearData runs first so Libraries receives only the freshly loaded entries, not
			// duplicates of an earlier load.
			ClearData();
			var libraries = Controller.LoadAll();
			DataGridLibraries = new ObservableCollection<LibraryAdapter>(libraries);
			if (libraries != null && libraries.Any())
			{
				foreach (var library in libraries)
				{
					Libraries.Add(library);
				}
			}
		}

		public override void SetActiveToFirst()
		{
			UnselectAll();
			LibrarySampleDataGrid.Records[0].IsActive = true;
			LibrarySampleDataGrid.Focus();
		}

		public override void SetActiveToId(Guid id)
		{
			UnselectAll();
			// Matches records whose LibrarySample, cast to LibrarySampleDevice, has the given
			// SampleId; only the first match is activated, and none if nothing matches.
			var records = LibrarySampleDataGrid.Records.Where(
				x => ((LibrarySampleDevice)((x as DataRecord).DataItem as LibrarySample)).SampleId == id).ToList();

			if (records != null && records.Count > 0)
			{
				records.First().IsActive = true;
			}

			LibrarySampleDataGrid.Focus();
		}

		public void UnselectAll()
		{
			foreach (var rec in LibrarySampleDataGrid.Records)
			{
				rec.IsActive = false;
			}
		}

		#endregion

		#region CommandBindings

		internal override void NewLibrary(object param)
		{
			base.NewLibrary(param);
			MainWpfManager.Instance.MainArea.SetControl("LibraryEdit");
		}

		protected override void EditViewLibrary(object param)
		{
			// When editing is not enabled nothing happens and the screen stays where it is.
			if (EditViewLibraryEnabled)
			{
				base.EditViewLibrary(param);
				MainWpfManager.Instance.MainArea.SetControl("LibraryEdit");
			}
		}

		protected override void Close(object param)
		{
			MainWpfManager.Instance.MainArea.SetControl("LibrarySelect");
		}

		protected override void SaveCurrentLibrary(object param)
		{
			// The screen returns to library selection only when SaveCurrentLib returns true;
			// otherwise the editor stays open.
			if (SaveCurrentLib())
			{
				MainWpfManager.Instance.MainArea.SetControl("LibrarySelect");
			}
		}

		#endregion
	}
}
