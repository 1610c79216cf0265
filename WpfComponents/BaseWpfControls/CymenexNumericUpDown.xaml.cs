/*
 * A numeric up/down control built on four dependency properties. Value binds two-way by default
 * and is coerced into the range each time it is set. The up and down buttons just add or subtract
 * Increment and leave the clamping to coercion. For example, with Minimum 0, Maximum 10 and
 * Increment 3, pressing up at 9 gives 12, which is stored as 10.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WpfComponents.BaseWpfControls
{
    /// <summary>
    /// A number that is typed or stepped by <see cref="Increment" /> between <see cref="Minimum" /> and
    /// <see cref="Maximum" />; callers bind <see cref="Value" /> to their view model.
    /// </summary>
    public partial class CymenexNumericUpDown : UserControl
    {
        /// <summary>
        /// The coercion callback runs on every set of Value, including sets that come from the
        /// binding, so the view model receives the clamped number.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double),
            typeof(CymenexNumericUpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double),
            typeof(CymenexNumericUpDown), new PropertyMetadata(0.0));

        /// <summary>
        /// The int.MaxValue ceiling stays exactly representable as a double.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double),
            typeof(CymenexNumericUpDown), new PropertyMetadata((double)int.MaxValue));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(nameof(Increment), typeof(double),
            typeof(CymenexNumericUpDown), new PropertyMetadata(1.0));

        public CymenexNumericUpDown()
        {
            InitializeComponent();
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// Minimum and Maximum have no change callbacks, so narrowing them leaves the current Value
        /// alone until it is next set.
        /// </summary>
        private static object CoerceValue(DependencyObject element, object value)
        {
            var upDown = (CymenexNumericUpDown)element;
            // Minimum wins when the bounds cross. With Minimum 5 and Maximum 3, a value of 4
            // becomes 3 and then 5.
            return Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, (double)value));
        }

        private void UpClick(object sender, RoutedEventArgs e)
        {
            Value += Increment;
        }

        private void DownClick(object sender, RoutedEventArgs e)
        {
            // Going down from 1 with Increment 3 gives -2, which is raised to a Minimum of 0.
            Value -= Increment;
        }
    }
}
