/*
 * Builds label and check box decorators for a two-stepper settings panel, loads their values from
 * a DualStepperSettings object and writes them back in SaveCurrentDualStepperSettings. Positions,
 * integration time and laser power are kept in plain fields. The on, spin, jump-to and
 * continuous-mode flags live only in the check box decorators' IsChecked. Three PropertyChanged
 * handlers on the spin and jump-to check boxes keep the panel consistent: spin on stepper one
 * forces spin on stepper two, jump-to mode clears both spin boxes and relabels the end fields, and
 * both decide whether the focus-mode box is shown. The settings object is read once at
 * construction and written only when the save method is called.
 */
using System.ComponentModel;
using System.Windows;
using WpfComponents.BaseWpfDecorators;
using Torratra.DataTypes;
using Torratra.Helpers;

namespace Torratra.ViewModels
{
    public class DualStepperViewModel : ViewModelBase
    {
        /// <summary>
        /// Not set by the constructor, so the panel starts with IsEnabled false until something
        /// outside assigns it.
        /// </summary>
        private bool _isEnabled;
        private WpfCheckBoxWithLabelDecorator _dualStepperOnDecorator;
        private int _stepperOneStartPosition;
        private int _stepperOneEndPosition;
        private int _stepperTwoStartPosition;
        private int _stepperTwoEndPosition;
        private int _laserPower;
        private double _dualStepperIntegrationTime;
        private WpfCheckBoxWithLabelDecorator _stepperOneSpinDecorator;
        private WpfCheckBoxWithLabelDecorator _stepperTwoSpinDecorator;
        private WpfCheckBoxWithLabelDecorator _jumpToModeDecorator;
        private bool _stepperOneStepsEnabled;
        private bool _stepperTwoStepsEnabled;
        private WpfTextDecorator _startPositionOneDecorator;
        private WpfTextDecorator _endPositionOneDecorator;
        private WpfTextDecorator _startPositionTwoDecorator;
        private WpfTextDecorator _endPositionTwoDecorator;
        private WpfTextDecorator _stepperOneLabelDecorator;
        private WpfTextDecorator _stepperTwoLabelDecorator;
        private WpfTextDecorator _dualStepperSettingsLabelDecorator;
        private WpfTextDecorator _integrationTimeTextDecorator;
        private WpfTextDecorator _laserPowerTextDecorator;
        private WpfCheckBoxWithLabelDecorator _dualStepperContinuousMode;

        public DualStepperViewModel(DualStepperSettings dualStepperSettings) {
            InitializeUi(dualStepperSettings);
        }

        public bool IsEnabled {
            get { return _isEnabled; }
            set {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public WpfCheckBoxWithLabelDecorator DualStepperOnDecorator {
            get { return _dualStepperOnDecorator; }
            set {
                _dualStepperOnDecorator = value;
                OnPropertyChanged("DualStepperOnDecorator");
            }
        }

        public int StepperOneStartPosition {
            get { return _stepperOneStartPosition; }
            set {
                _stepperOneStartPosition = value;
                OnPropertyChanged("StepperOneStartPosition");
            }
        }

        public int StepperTwoStartPosition {
            get { return _stepperTwoStartPosition; }
            set {
                _stepperTwoStartPosition = value;
                OnPropertyChanged("StepperTwoStartPosition");
            }
        }

        public WpfCheckBoxWithLabelDecorator StepperOneSpinDecorator {
            get { return _stepperOneSpinDecorator; }
            set {
                _stepperOneSpinDecorator = value;
                OnPropertyChanged("StepperOneSpinDecorator");
            }
        }

        public WpfCheckBoxWithLabelDecorator StepperTwoSpinDecorator {
            get { return _stepperTwoSpinDecorator; }
            set {
                _stepperTwoSpinDecorator = value;
                OnPropertyChanged("StepperTwoSpinDecorator");
            }
        }

        public WpfCheckBoxWithLabelDecorator JumpToModeDecorator {
            get { return _jumpToModeDecorator; }
            set {
                _jumpToModeDecorator = value;
                OnPropertyChanged("JumpToModeDecorator");
            }
        }

        public int StepperOneEndPosition {
            get { return _stepperOneEndPosition; }
            set {
                _stepperOneEndPosition = value;
                OnPropertyChanged("StepperOneEndPosition");
            }
        }

        public int StepperTwoEndPosition {
            get { return _stepperTwoEndPosition; }
            set {
                _stepperTwoEndPosition = value;
                OnPropertyChanged("StepperTwoEndPosition");
            }
        }

        /// <summary>
        /// Not persisted; recomputed from the spin check boxes by the handlers, so a spinning
        /// stepper has its step inputs disabled.
        /// </summary>
        public bool StepperOneStepsEnabled {
            get { return _stepperOneStepsEnabled; }
            set {
                _stepperOneStepsEnabled = value;
                OnPropertyChanged("StepperOneStepsEnabled");
            }
        }

        public bool StepperTwoStepsEnabled {
            get { return _stepperTwoStepsEnabled; }
            set {
                _stepperTwoStepsEnabled = value;
                OnPropertyChanged("StepperTwoStepsEnabled");
            }
        }

        public WpfTextDecorator StartPositionOneDecorator {
            get { return _startPositionOneDecorator; }
            set {
                _startPositionOneDecorator = value;
                OnPropertyChanged("StartPositionOneDecorator");
            }
        }

        public WpfTextDecorator EndPositionOneDecorator {
            get { return _endPositionOneDecorator; }
            set {
                _endPositionOneDecorator = value;
                OnPropertyChanged("EndPositionOneDecorator");
            }
        }

        public WpfTextDecorator StartPositionTwoDecorator {
            get { return _startPositionTwoDecorator; }
            set {
                _startPositionTwoDecorator = value;
                OnPropertyChanged("StartPositionTwoDecorator");
            }
        }

        public WpfTextDecorator EndPositionTwoDecorator {
            get { return _endPositionTwoDecorator; }
            set {
                _endPositionTwoDecorator = value;
                OnPropertyChanged("EndPositionTwoDecorator");
            }
        }

        public WpfTextDecorator StepperOneLabelDecorator {
            get { return _stepperOneLabelDecorator; }
            set {
                _stepperOneLabelDecorator = value;
                OnPropertyChanged("StepperOneLabelDecorator");
            }
        }

        public WpfTextDecorator StepperTwoLabelDecorator {
            get { return _stepperTwoLabelDecorator; }
            set {
                _stepperTwoLabelDecorator = value;
                OnPropertyChanged("StepperTwoLabelDecorator");
            }
        }

        public WpfTextDecorator DualStepperSettingsLabelDecorator {
            get { return _dualStepperSettingsLabelDecorator; }
            set {
                _dualStepperSettingsLabelDecorator = value;
                OnPropertyChanged("DualStepperSettingsLabelDecorator");
            }
        }

        public WpfTextDecorator IntegrationTimeTextDecorator {
            get { return _integrationTimeTextDecorator; }
            set {
                _integrationTimeTextDecorator = value;
                OnPropertyChanged("IntegrationTimeTextDecorator");
            }
        }

        public double DualStepperIntegrationTime {
            get { return _dualStepperIntegrationTime; }
            set {
                _dualStepperIntegrationTime = value;
                OnPropertyChanged("DualStepperIntegrationTime");
            }
        }

        public WpfCheckBoxWithLabelDecorator DualStepperContinuousMode {
            get { return _dualStepperContinuousMode; }
            set {
                _dualStepperContinuousMode = value;
                OnPropertyChanged("DualStepperContinuousMode");
            }
        }

        public int LaserPower {
            get { return _laserPower; }
            set {
                _laserPower = value;
                OnPropertyChanged("LaserPower");
            }
        }

        public WpfTextDecorator LaserPowerTextDecorator {
            get { return _laserPowerTextDecorator; }
            set {
                _laserPowerTextDecorator = value;
                OnPropertyChanged("LaserPowerTextDecorator");
            }
        }

        /// <summary>
        /// Order matters here: decorators are created first, saved values are loaded next, and only
        /// then are the handlers attached and run once by hand. Loading IsChecked therefore fires
        /// no handler, and the derived state is computed a single time from the final values.
        /// </summary>
        private void InitializeUi(DualStepperSettings dualStepperSettings) {
            // The nested initializer sets properties on the TextDecorator instance the decorator
            // already holds rather than assigning a new one, so that instance must exist or this
            // throws.
            DualStepperOnDecorator = new WpfCheckBoxWithLabelDecorator {
                TextDecorator = {
                    Text = "Dual Stepper On",
                    FontWeight = FontWeights.Normal
                }
            };
            StepperOneSpinDecorator = new WpfCheckBoxWithLabelDecorator {
                TextDecorator = {
                    Text = "Spin Mode",
                    FontWeight = FontWeights.Normal
                }
            };
            StepperTwoSpinDecorator = new WpfCheckBoxWithLabelDecorator {
                TextDecorator = {
                    Text = "Spin Mode",
                    FontWeight = FontWeights.Normal
                }
            };
            JumpToModeDecorator = new WpfCheckBoxWithLabelDecorator {
                TextDecorator = {
                    Text = "Jump To Mode",
                    FontWeight = FontWeights.Normal
                }
            };
            LaserPowerTextDecorator = new WpfTextDecorator {
                Text = "Laser Power",
                FontWeight = FontWeights.Normal
            };
            DualStepperContinuousMode = new WpfCheckBoxWithLabelDecorator {
                TextDecorator = {
                    Text = "Focus Mode",
                    FontWeight = FontWeights.Normal
                }
            };
            // The focus-mode box starts hidden; only spin on stepper one or jump-to mode makes it
            // visible.
            DualStepperContinuousMode.CheckBoxDecorator.Visibility = Visibility.Hidden;
            DualStepperContinuousMode.TextDecorator.Visibility = Visibility.Hidden;
            DualStepperSettingsLabelDecorator = new WpfTextDecorator {
                Text = "Dual Stepper Settings",
                FontWeight = FontWeights.Bold,
                FontSize = 14
            };
            IntegrationTimeTextDecorator = new WpfTextDecorator {
                Text = "Integration Time",
                FontWeight = FontWeights.Normal
            };
            StartPositionOneDecorator = new WpfTextDecorator {
                Text = "Start Step",
                FontWeight = FontWeights.Normal
            };
            EndPositionOneDecorator = new WpfTextDecorator {
                Text = "End Step",
                FontWeight = FontWeights.Normal
            };
            StartPositionTwoDecorator = new WpfTextDecorator {
                Text = "Start Step",
                FontWeight = FontWeights.Normal
            };
            EndPositionTwoDecorator =  new WpfTextDecorator {
                Text = "End Step",
                FontWeight = FontWeights.Normal
            };
            StepperOneLabelDecorator = new WpfTextDecorator {
                Text = "Stepper One",
                FontWeight = FontWeights.Normal
            };
            // Overrides the Normal weight set just above, so the label ends up bold.
            StepperOneLabelDecorator.FontWeight = FontWeights.Bold;
            StepperTwoLabelDecorator = new WpfTextDecorator {
                Text = "Stepper Two",
                FontWeight = FontWeights.Normal
            };
            StepperTwoLabelDecorator.FontWeight = FontWeights.Bold;
            // Values are copied, so later edits reach the settings object only through
            // SaveCurrentDualStepperSettings.
            StepperOneStartPosition = dualStepperSettings.StepperOneStartPosition;
            StepperOneEndPosition = dualStepperSettings.StepperOneEndPosition;
            StepperTwoStartPosition = dualStepperSettings.StepperTwoStartPosition;
            StepperTwoEndPosition = dualStepperSettings.StepperTwoEndPosition;
            DualStepperOnDecorator.CheckBoxDecorator.IsChecked = dualStepperSettings.DualStepperOn;
            StepperOneSpinDecorator.CheckBoxDecorator.IsChecked = dualStepperSettings.StepperOneSpinMode;
            StepperTwoSpinDecorator.CheckBoxDecorator.IsChecked = dualStepperSettings.StepperTwoSpinMode;
            JumpToModeDecorator.CheckBoxDecorator.IsChecked = dualStepperSettings.JumpToMode;
            DualStepperIntegrationTime = dualStepperSettings.IntegrationTime;
            DualStepperContinuousMode.CheckBoxDecorator.IsChecked = dualStepperSettings.ContinuousMode;
            LaserPower = dualStepperSettings.LaserPower;
            StepperOneStepsEnabled = true;
            StepperTwoStepsEnabled = true;
            // Attached after the IsChecked values are loaded. The handlers ignore which property
            // changed and recompute from IsChecked on any notification from the check box
            // decorator.
            JumpToModeDecorator.CheckBoxDecorator.PropertyChanged += CheckBoxDecoratorOnPropertyChanged;
            StepperOneSpinDecorator.CheckBoxDecorator.PropertyChanged += SpinOneCheckBoxChanged;
            StepperTwoSpinDecorator.CheckBoxDecorator.PropertyChanged += SpinTwoCheckBoxChanged;
            // Brings StepperTwoStepsEnabled in line with the loaded spin-two value before the
            // other handlers run.
            SpinTwoCheckBoxChanged(this, null);
            // Only one of the two handlers runs. The jump-to handler runs only when jump-to is
            // checked and spin one is not. Example: spin one false and jump-to true relabels both
            // end fields "Position" and shows the focus box. If spin one and jump-to are both
            // checked, the spin handler runs instead and the end labels keep "End Step".
            if (StepperOneSpinDecorator.CheckBoxDecorator.IsChecked || !JumpToModeDecorator.CheckBoxDecorator.IsChecked) {
                SpinOneCheckBoxChanged(this, null);
            }
            else {
                CheckBoxDecoratorOnPropertyChanged(this, null);
            }
        }

        /// <summary>
        /// The caller chooses the target instance, which need not be the one passed to the
        /// constructor; every saved field is overwritten.
        /// </summary>
        public void SaveCurrentDualStepperSettings(DualStepperSettings dualStepperSettings) {
            dualStepperSettings.StepperOneStartPosition = StepperOneStartPosition;
            dualStepperSettings.StepperOneEndPosition = StepperOneEndPosition;
            dualStepperSettings.StepperTwoStartPosition = StepperTwoStartPosition;
            dualStepperSettings.StepperTwoEndPosition = StepperTwoEndPosition;
            // The check box state is the only store for these flags, so they are read from the
            // decorators.
            dualStepperSettings.DualStepperOn = DualStepperOnDecorator.CheckBoxDecorator.IsChecked;
            dualStepperSettings.StepperOneSpinMode = StepperOneSpinDecorator.CheckBoxDecorator.IsChecked;
            dualStepperSettings.StepperTwoSpinMode = StepperTwoSpinDecorator.CheckBoxDecorator.IsChecked;
            dualStepperSettings.JumpToMode = JumpToModeDecorator.CheckBoxDecorator.IsChecked;
            dualStepperSettings.IntegrationTime = DualStepperIntegrationTime;
            dualStepperSettings.ContinuousMode = DualStepperContinuousMode.CheckBoxDecorator.IsChecked;
            dualStepperSettings.LaserPower = LaserPower;
        }

        /// <summary>
        /// Spin on stepper two disables its step inputs, and unchecking re-enables them.
        /// </summary>
        private void SpinTwoCheckBoxChanged(object sender, PropertyChangedEventArgs e) {
            StepperTwoStepsEnabled = !StepperTwoSpinDecorator.CheckBoxDecorator.IsChecked;
        }

        /// <summary>
        /// Checking spin one forces spin two on and disables that box, so the user cannot clear it
        /// while spin one is on. It also disables stepper one's steps and shows the focus box.
        /// </summary>
        private void SpinOneCheckBoxChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
            if (StepperOneSpinDecorator.CheckBoxDecorator.IsChecked) {
                StepperTwoSpinDecorator.CheckBoxDecorator.IsChecked = true;
                StepperTwoSpinDecorator.CheckBoxDecorator.Enabled = false;
                StepperOneStepsEnabled = false;
                DualStepperContinuousMode.CheckBoxDecorator.Visibility = Visibility.Visible;
                DualStepperContinuousMode.TextDecorator.Visibility = Visibility.Visible;
            }
            else {
                // Unchecking spin one re-enables the spin-two box but leaves it checked. The focus
                // box is hidden and cleared, so ContinuousMode is saved as false after this
                // branch.
                StepperTwoSpinDecorator.CheckBoxDecorator.Enabled = true;
                StepperOneStepsEnabled = true;
                DualStepperContinuousMode.CheckBoxDecorator.Visibility = Visibility.Hidden;
                DualStepperContinuousMode.TextDecorator.Visibility = Visibility.Hidden;
                DualStepperContinuousMode.CheckBoxDecorator.IsChecked = false;
            }
        }

        /// <summary>
        /// Checking jump-to relabels both end fields "Position", clears both spin boxes so spin and
        /// jump-to are not left on together from this side, and shows the focus box.
        /// </summary>
        private void CheckBoxDecoratorOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
            if (JumpToModeDecorator.CheckBoxDecorator.IsChecked) {
                EndPositionOneDecorator.Text = "Position";
                EndPositionTwoDecorator.Text = "Position";
                StepperOneSpinDecorator.CheckBoxDecorator.IsChecked = false;
                StepperTwoSpinDecorator.CheckBoxDecorator.IsChecked = false;
                DualStepperContinuousMode.CheckBoxDecorator.Visibility = Visibility.Visible;
                DualStepperContinuousMode.TextDecorator.Visibility = Visibility.Visible;
            }
            else {
                // Unchecking jump-to restores the "End Step" labels and hides and clears the focus
                // box, whatever the spin boxes hold.
                EndPositionOneDecorator.Text = "End Step";
                EndPositionTwoDecorator.Text = "End Step";
                DualStepperContinuousMode.CheckBoxDecorator.Visibility = Visibility.Hidden;
                DualStepperContinuousMode.TextDecorator.Visibility = Visibility.Hidden;
                DualStepperContinuousMode.CheckBoxDecorator.IsChecked = false;
            }
        }
    }
}
