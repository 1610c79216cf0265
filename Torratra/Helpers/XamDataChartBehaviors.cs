/*
 * Attaches to a XamDataChart and exposes two ICommand dependency properties, DropCmd and
 * OnMouseMoveCmd, that XAML can bind to view-model commands; each value is stored and read through
 * GetValue/SetValue on its registered property.
 */
using Infragistics.Controls.Charts;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Torratra.Helpers
{
    public class XamDataChartBehaviors : Behavior<XamDataChart>
    {
        /// <summary>
        /// Chart is the element this behavior is attached to, and it stays null until the behavior
        /// is attached.
        /// </summary>
        private XamDataChart Chart => this.AssociatedObject;

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        /// <summary>
        /// Command to be execute in XAML on Mouse Drop
        /// </summary>
        public ICommand DropCmd
        {
            get { return (ICommand)GetValue(DropCmdProperty); }
            set { SetValue(DropCmdProperty, value); }
        }
        /// <summary>
        /// Command to be execute in XAML on Mouse Drop
        /// </summary>
        public static readonly DependencyProperty DropCmdProperty = DependencyProperty.Register("DropCmd", typeof(ICommand), typeof(XamDataChartBehaviors), null);


        public ICommand OnMouseMoveCmd
        {
            get { return (ICommand)GetValue(OnMouseMoveCmdProperty); }
            set { SetValue(OnMouseMoveCmdProperty, value); }
        }
        /// <summary>
        /// Registered with null metadata, so the command stays null until a binding or setter
        /// supplies one.
        /// </summary>
        public static readonly DependencyProperty OnMouseMoveCmdProperty = DependencyProperty.Register("OnMouseMoveCmd", typeof(ICommand), typeof(XamDataChartBehaviors), null);
    }
}
