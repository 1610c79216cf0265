/*
 * Sets up a window that lists users in an Infragistics data grid. The constructor styles the grid
 * and adds two field layouts for the enabled flag, user name, full name and group columns. The
 * data context comes later through SetDataContext. Key and mouse activity call Raise on the
 * window's event source, and the shared compliance controller's auto-logout event closes the
 * window through a weak subscription.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ComplianceWpf.ViewModels;
using Controllers;
using Infragistics.Windows.DataPresenter;
using MahApps.Metro.Controls;
using Torratra.Common;
using Torratra.Compliance.Resources;
using WpfComponents;

namespace ComplianceWpf.WpfObjects
{
	/// <summary>
	/// Interaction logic for UserConfiguration.xaml
	/// </summary>
	public partial class UserConfiguration : MetroWindow
	{
		public EventSource Event;
		public UserConfiguration()
		{
			InitializeComponent();

			Resources = Application.Current.Resources;
			// InitDataGrid uses the grid named in the XAML, so it must run after
			// InitializeComponent. Event is still null at that point, and the input handlers use
			// ?. so nothing is raised before it exists.
			InitDataGrid();
			Event = new EventSource();
			AutoLogoutListener( ComplianceController.Singleton().UsersController.AutoLogoutEvent );
		}

		/// <summary>
		/// The constructor sets no data context, so callers pass the view model through this method
		/// once the window exists.
		/// </summary>
		public void SetDataContext( UserConfigurationViewModel viewModel )
		{
			DataContext = viewModel;
		}

		private void InitDataGrid()
		{
			// Grid-wide defaults: no group-by area, no record selectors, field moving allowed,
			// grouping allowed per field and labels centered.
			UserConfiguration_UserListDataGrid.Theme = "Office2013";
			UserConfiguration_UserListDataGrid.GroupByAreaLocation = GroupByAreaLocation.None;
			UserConfiguration_UserListDataGrid.FieldLayoutSettings.AllowFieldMoving = AllowFieldMoving.Yes;

			UserConfiguration_UserListDataGrid.FieldSettings.AllowGroupBy = true;
			UserConfiguration_UserListDataGrid.FieldLayoutSettings.RecordSelectorLocation =
				RecordSelectorLocation.None;

			UserConfiguration_UserListDataGrid.FieldSettings.LabelTextAlignment = TextAlignment.Center;

			UserConfiguration_UserListDataGrid.FieldLayoutSettings.AllowFieldMoving = AllowFieldMoving.Yes;

			//add the groups to the datagrid
			var groupFieldLayout = new FieldLayout();
			// This first layout centers cell content and forbids resizing. It turns off automatic
			// field generation, so only the four fields added below appear, and gives cells a
			// default width of 100.
			groupFieldLayout.Settings.LabelLocation = LabelLocation.Default;
			groupFieldLayout.FieldSettings.AllowResize = false;
			groupFieldLayout.Settings.AutoGenerateFields = false;
			groupFieldLayout.Settings.RecordSelectorLocation = RecordSelectorLocation.None;
			groupFieldLayout.FieldSettings.CellWidth = 100;
			var groupFields = new List<Field>();
			groupFields.Add( new Field
			{
				Name = "Enabled",
				Label = ComplianceWpfStrings.Enabled,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				Width = new FieldLength( 75 ),
				AllowEdit = false
			} );
			groupFields.Add( new Field
			{
				Name = "UserName",
				Label = ComplianceWpfStrings.UserName,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				Width = FieldLength.Auto,
				AllowEdit = false
			} );
			groupFields.Add( new Field
			{
				Name = "FullName",
				Label = ComplianceWpfStrings.FullName,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				Width = new FieldLength( 120 ),
				AllowEdit = false
			} );
			// GroupName is the only star-sized field, so it takes the space left after the fixed
			// widths of 75 and 120 and the auto-sized user name.
			groupFields.Add( new Field
			{
				Name = "GroupName",
				Label = ComplianceWpfStrings.Group,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				Width = new FieldLength( 150, FieldLengthUnitType.Star ),
				AllowEdit = false
			} );
			foreach( var f in groupFields )
			{
				groupFieldLayout.Fields.Add( f );
			}

			//add the regular layout to the datagrid
			var regularFieldLayout = new FieldLayout();
			// The second layout declares the same four fields with the same widths, but without
			// centering and without the settings applied to the first layout.
			var regFields = new List<Field>
			{
				new Field
				{
					Name = "Enabled",
					Label = ComplianceWpfStrings.Enabled,
					Width = new FieldLength( 75 ),
					AllowEdit = false
				},
				new Field
				{
					Name = "UserName",
					Label = ComplianceWpfStrings.UserName,
					Width = FieldLength.Auto,
					AllowEdit = false
				},
				new Field
				{
					Name = "FullName",
					Label = ComplianceWpfStrings.FullName,
					Width = new FieldLength( 120 ),
					AllowEdit = false
				},
				new Field
				{
					Name = "GroupName",
					Label = ComplianceWpfStrings.Group,
					Width = new FieldLength( 150, FieldLengthUnitType.Star ),
					AllowEdit = false
				}
			};
			foreach( var f in regFields )
			{
				regularFieldLayout.Fields.Add( f );
			}
			// The centered layout is added first, so it sits at index zero of the grid's
			// FieldLayouts collection.
			UserConfiguration_UserListDataGrid.FieldLayouts.Add( groupFieldLayout );
			UserConfiguration_UserListDataGrid.FieldLayouts.Add( regularFieldLayout );
		}

		private void EventViewerWindow_OnKeyUp( object sender, KeyEventArgs e )
		{
			Event?.Raise();
		}

		private void EventViewerWindow_OnMouseMove( object sender, MouseEventArgs e )
		{
			Event?.Raise();
		}

		private void AutoLogoutListener( ThreadedEvent<EventArgs> source )
		{
			// The weak event manager holds the handler weakly, so the auto-logout source does not
			// keep a closed window alive.
			WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler( source, "Event", AutoLogoutHandler );
		}

		private void AutoLogoutHandler( object sender, EventArgs e )
		{
			Close();
		}
	}
}
