/*
 * Shows the password settings of a system configuration controller in a window. When the
 * controller holds a password configuration, a view model over it becomes the data context of the
 * embedded control, and Save closes the window only after that view model reports a successful
 * save. Key and mouse activity and a successful save call Raise on the window's event source. The
 * shared compliance controller's auto-logout event closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Controllers;
using MahApps.Metro.Controls;
using Torratra.Common;
using WpfComponents.BaseWpfControls;
using WpfComponents.UserControls;

namespace ComplianceWpf.WpfObjects
{
	/// <summary>
	/// Interaction logic for FdaConfiguration.xaml
	/// </summary>
	public partial class FdaConfiguration : MetroWindow
	{
		private readonly SystemConfigurationController _systemConfigurationController;
		private readonly ViewModels.PasswordConfigurationViewModel _passwordConfigurationVm;

		public EventSource Event;
		public FdaConfiguration( SystemConfigurationController systemConfigurationController )
		{
			InitializeComponent();

			Resources = Application.Current.Resources;

			_systemConfigurationController = systemConfigurationController;

			// Without a password configuration the view model stays null, so the embedded
			// control's data context is not set here and Save does nothing.
			if( systemConfigurationController.PasswordConfiguration != null )
			{
				_passwordConfigurationVm =
					new ViewModels.PasswordConfigurationViewModel( systemConfigurationController,
						systemConfigurationController.PasswordConfiguration );
				FdaConfiguration_PasswordConfigurationUserControl.DataContext = _passwordConfigurationVm;
			}
			Event = new EventSource();
			AutoLogoutListener( ComplianceController.Singleton().UsersController.AutoLogoutEvent );
		}

		private void SaveClick( object sender, RoutedEventArgs e )
		{
			if( _passwordConfigurationVm?.SavePasswordConfiguration() == true )
			{
				Event.Raise();
				Close();
			}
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
			// The weak event manager holds the handler weakly, so the subscription does not keep a
			// closed window alive.
			WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler( source, "Event", AutoLogoutHandler );
		}

		private void AutoLogoutHandler( object sender, EventArgs e )
		{
			Close();
		}
	}
}
