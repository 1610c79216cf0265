/*
 * Switches the primary-button colour scheme at run time by copying three named Color resources
 * into the shared SolidColorBrush resources for enabled, hover and disabled buttons. Because each
 * brush is changed in place rather than replaced, every element already using it picks up the new
 * colour. The two methods differ only in which set of colour keys they read.
 */
using System.Windows;
using System.Windows.Media;

namespace Controllers
{
    public class ApplicationColorManager
    {
        public void UpdateToCymenexTheme()
        {
            var primary = (Color)Application.Current.Resources["CymenexBlue01Color"];
            var hover = (Color)Application.Current.Resources["CymenexBlue02Color"];
            var disabled = (Color)Application.Current.Resources["CymenexBlue03Color"];

            ((SolidColorBrush)Application.Current.Resources["PrimaryButtonEnabled"]).Color = primary;
            ((SolidColorBrush)Application.Current.Resources["PrimaryButtonHover"]).Color = hover;
            ((SolidColorBrush)Application.Current.Resources["PrimaryButtonDisabled"]).Color = disabled;
        }

        public void UpdateToVelvivelTheme()
        {
            var primary = (Color)Application.Current.Resources["Teal01Color"];
            var hover = (Color)Application.Current.Resources["Teal02Color"];
            var disabled = (Color)Application.Current.Resources["Teal03Color"];

            ((SolidColorBrush)Application.Current.Resources["PrimaryButtonEnabled"]).Color = primary;
            ((SolidColorBrush)Application.Current.Resources["PrimaryButtonHover"]).Color = hover;
            ((SolidColorBrush)Application.Current.Resources["PrimaryButtonDisabled"]).Color = disabled;
        }

    }
}
