/*
 * Builds a user control that uses the application-wide resources and gets a view model built from
 * two null arguments, so its bindings have a data context from construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace ComplianceWpf.WpfObjects
{
	/// <summary>
	/// Interaction logic for PasswordConfiguration.xaml
	/// </summary>
	public partial class PasswordConfiguration : UserControl
	{
		public PasswordConfiguration()
		{
			InitializeComponent();
			Resources = Application.Current.Resources;
			DataContext = new ViewModels.PasswordConfigurationViewModel( null, null );
		}
	}
}
