/*
 * Builds the display model for a sample-acquisition summary. The constructor stores a
 * SampleAdapter, Init creates one WpfTextDecorator per caption and per value plus a
 * SampleAcquisitionUc whose DataContext is this instance, and Update copies fields of the
 * adapter's Sample into the value decorators' Text. Init must run before Update, because Update
 * writes into decorators that Init creates. Update also collapses some caption/value pairs when
 * their text is null or empty, while other rows are collapsed once, in Init, when
 * GlobalParams.IsVelvivel is true. Update(SampleAdapter) lets a caller swap in a new adapter and
 * refresh the same decorators in place.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ComplianceWpf.Resources;
using Torratra.Compliance.Resources;
using Torratra.Common;
using Torratra.DataTypes.Sample;
using Torratra.Helpers;
using WpfComponents.BaseWpfDecorators;
using Torratra.DataTypes;
using WpfComponents.UserControls.Info;

namespace ComplianceWpf.ViewModels
{
    /// <summary>
    /// Exposes each caption and value as a bindable property. Each setter stores the new object and
    /// calls OnPropertyChanged with a string equal to the property name, not the field name. A
    /// renamed property therefore needs its string renamed too, or bindings on it no longer hear
    /// about replacements.
    /// </summary>
    public class SampleAcquisitionViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for UserControl; it holds the SampleAcquisitionUc built in Init, whose
        /// DataContext points back at this instance.
        /// </summary>
        private UserControl _userControl;

        /// <summary>
        /// Source of every value shown. It is set by the constructor and replaced by
        /// Update(SampleAdapter). Several lines in the private Update dereference it without ?., so
        /// those lines need it non-null.
        /// </summary>
        private SampleAdapter _sampleAdapter;
        /// <summary>
        /// The fields come in caption/value pairs. A ...Label field gets fixed resource text once
        /// in Init, and its partner gets the text that Update reads from the sample.
        /// </summary>
        private WpfTextDecorator _serialNumberLabel;
        private WpfTextDecorator _serialNumber;
        private WpfTextDecorator _lastCalibrationLabel;
        private WpfTextDecorator _lastCalibration;
        /// <summary>
        /// Some backing fields differ from their property names (for example
        /// _wagonHoundVersionsLabel backs WagonHoundVersionLabel and _foxCreekFirmwareVersion backs
        /// FoxCreekVersionBox), so search by property name when tracing bindings.
        /// </summary>
        private WpfTextDecorator _wagonHoundVersionBox;
        private WpfTextDecorator _wagonHoundVersionsLabel;
        private WpfTextDecorator _northForkVersionBox;
        private WpfTextDecorator _northForkVersionsLabel;
        private WpfTextDecorator _foxCreekFirmwareVersionsLabel;
        private WpfTextDecorator _foxCreekFirmwareVersion;
        private WpfTextDecorator _kernelVersionLabel;
        private WpfTextDecorator _kernelVersionBox;
        private WpfTextDecorator _operatingProcedureLabel;
        private WpfTextDecorator _operatingProcedureName;
        private WpfTextDecorator _operatingProcedureVersionLabel;
        private WpfTextDecorator _operatingProcedureVersionNum;
        private WpfTextDecorator _integrationTimeLabel;
        private WpfTextDecorator _integrationTime;
        private WpfTextDecorator _averagesLabel;
        private WpfTextDecorator _averages;
        private WpfTextDecorator _laserPowerLabel;
        private WpfTextDecorator _laserPower;
        private WpfTextDecorator _smartSerialNumberLabel;
        private WpfTextDecorator _smartSerialNumber;
        private WpfTextDecorator _smartTypeLabel;
        private WpfTextDecorator _smartType;
        /// <summary>
        /// Plain strings used as section headings. Init fills them from ComplianceWpfStrings, and
        /// Update never changes them.
        /// </summary>
        private string _instrumentText;
        private string _opText;
        private string _measurementParamText;
        private string _smartTipText;
        /// <summary>
        /// InstrumentLabel and MeasurementParametersLabel are section captions drawn in dark gray;
        /// unlike the other labels, they have no value partner.
        /// </summary>
        private WpfTextDecorator _instrumentLabel;
        private WpfTextDecorator _modelLabel;
        private WpfTextDecorator _model;
        private WpfTextDecorator _measurementParametersLabel;
        private WpfTextDecorator _calibratedLabel;
        private WpfTextDecorator _referencedLabel;
        private WpfTextDecorator _baselinedLabel;
        private WpfTextDecorator _calibrated;
        private WpfTextDecorator _referenced;
        private WpfTextDecorator _baselined;
        /// <summary>
        /// Backs ReferenceLabelDecorator, the only caption taken from SampleInfoStrings rather than
        /// ComplianceWpfStrings; Update does not touch it.
        /// </summary>
        private WpfTextDecorator _referenceLabelDecorator;
        private WpfTextDecorator _laserTemperatureLabel;
        private WpfTextDecorator _laserTemperature;
        private WpfTextDecorator _imagerTemperature;
        private WpfTextDecorator _imagerTemperatureLabel;
        private WpfTextDecorator _pcbTemperatureLabel;
        private WpfTextDecorator _pcbTemperature;
        /// <summary>
        /// Stores the adapter, then runs Init before Update. Reversing the two calls would make
        /// Update assign Text on decorators that are still null and throw a NullReferenceException.
        /// </summary>
        public SampleAcquisitionViewModel(SampleAdapter sampleAdapter)
        {
            _sampleAdapter = sampleAdapter;
            Init();
            Update();
        }

        /// <summary>
        /// The setter replaces the whole decorator object and raises a change for this name. Edits
        /// to an existing decorator's own Text or Visibility do not go through here.
        /// </summary>
        public WpfTextDecorator ReferenceLabelDecorator
        {
            get => _referenceLabelDecorator;
            set
            {
                _referenceLabelDecorator = value;
                OnPropertyChanged("ReferenceLabelDecorator");
            }
        }

        /// <summary>
        /// Replacing the view raises a change for "UserControl", so anything bound to this property
        /// can pick up the new view object.
        /// </summary>
        public UserControl UserControl
        {
            get => _userControl;
            set
            {
                _userControl = value;
                OnPropertyChanged("UserControl");
            }
        }

        /// <summary>
        /// The operating-procedure rows form a block: two captions with fixed text and two values
        /// (name, version) filled from Sample.OperatingProcedure in Update.
        /// </summary>
        public WpfTextDecorator OperatingProcedureLabel
        {
            get => _operatingProcedureLabel;
            set
            {
                _operatingProcedureLabel = value;
                OnPropertyChanged("OperatingProcedureLabel");
            }
        }

        public WpfTextDecorator OperatingProcedureName
        {
            get => _operatingProcedureName;
            set
            {
                _operatingProcedureName = value;
                OnPropertyChanged("OperatingProcedureName");
            }
        }

        public WpfTextDecorator OperatingProcedureVersionLabel
        {
            get => _operatingProcedureVersionLabel;
            set
            {
                _operatingProcedureVersionLabel = value;
                OnPropertyChanged("OperatingProcedureVersionLabel");
            }
        }

        /// <summary>
        /// Backed by _operatingProcedureVersionNum. The notification string is the property name
        /// "OperatingProcedureVersion", which bindings must use.
        /// </summary>
        public WpfTextDecorator OperatingProcedureVersion
        {
            get => _operatingProcedureVersionNum;
            set
            {
                _operatingProcedureVersionNum = value;
                OnPropertyChanged("OperatingProcedureVersion");
            }
        }

        /// <summary>
        /// The smart-tip rows show the serial number and the Title of Sample.SmartTip. Update
        /// leaves these rows visible even when the tip is missing and the text is null.
        /// </summary>
        public WpfTextDecorator SmartSerialNumberLabel
        {
            get => _smartSerialNumberLabel;
            set
            {
                _smartSerialNumberLabel = value;
                OnPropertyChanged("SmartSerialNumberLabel");
            }
        }

        public WpfTextDecorator SmartSerialNumber
        {
            get => _smartSerialNumber;
            set
            {
                _smartSerialNumber = value;
                OnPropertyChanged("SmartSerialNumber");
            }
        }

        public WpfTextDecorator SmartTypeLabel
        {
            get => _smartTypeLabel;
            set
            {
                _smartTypeLabel = value;
                OnPropertyChanged("SmartTypeLabel");
            }
        }

        public WpfTextDecorator SmartType
        {
            get => _smartType;
            set
            {
                _smartType = value;
                OnPropertyChanged("SmartType");
            }
        }

        /// <summary>
        /// Caption only; its Text equals the InstrumentText heading, and Init gives it a dark gray
        /// foreground.
        /// </summary>
        public WpfTextDecorator InstrumentLabel
        {
            get => _instrumentLabel;
            set
            {
                _instrumentLabel = value;
                OnPropertyChanged("InstrumentLabel");
            }
        }

        public WpfTextDecorator ModelLabel
        {
            get => _modelLabel;
            set
            {
                _modelLabel = value;
                OnPropertyChanged("ModelLabel");
            }
        }

        /// <summary>
        /// Value for the model row. Update collapses both this and ModelLabel when the model text
        /// is null or empty.
        /// </summary>
        public WpfTextDecorator Model
        {
            get => _model;
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        public WpfTextDecorator SerialNumberLabel
        {
            get => _serialNumberLabel;
            set
            {
                _serialNumberLabel = value;
                OnPropertyChanged("SerialNumberLabel");
            }
        }

        public WpfTextDecorator SerialNumber
        {
            get => _serialNumber;
            set
            {
                _serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }

        public WpfTextDecorator LastCalibrationLabel
        {
            get => _lastCalibrationLabel;
            set
            {
                _lastCalibrationLabel = value;
                OnPropertyChanged("LastCalibrationLabel");
            }
        }

        public WpfTextDecorator LastCalibration
        {
            get => _lastCalibration;
            set
            {
                _lastCalibration = value;
                OnPropertyChanged("LastCalibration");
            }
        }
        /// <summary>
        /// Backed by _foxCreekFirmwareVersionsLabel; the notification uses the property name
        /// FoxCreekVersionLabel.
        /// </summary>
        public WpfTextDecorator FoxCreekVersionLabel
        {
            get => _foxCreekFirmwareVersionsLabel;
            set
            {
                _foxCreekFirmwareVersionsLabel = value;
                OnPropertyChanged("FoxCreekVersionLabel");
            }
        }

        /// <summary>
        /// Backed by _foxCreekFirmwareVersion. Its Text comes from
        /// SampleVersionData.MqxFoxCreekVersion, and Update hides this row when that text is null
        /// or empty.
        /// </summary>
        public WpfTextDecorator FoxCreekVersionBox
        {
            get => _foxCreekFirmwareVersion;
            set
            {
                _foxCreekFirmwareVersion = value;
                OnPropertyChanged("FoxCreekVersionBox");
            }
        }

        /// <summary>
        /// The kernel version pair follows the same show/hide rule in Update as the other version
        /// rows.
        /// </summary>
        public WpfTextDecorator KernelVersionLabel
        {
            get => _kernelVersionLabel;
            set
            {
                _kernelVersionLabel = value;
                OnPropertyChanged("KernelVersionLabel");
            }
        }

        public WpfTextDecorator KernelVersionBox
        {
            get => _kernelVersionBox;
            set
            {
                _kernelVersionBox = value;
                OnPropertyChanged("KernelVersionBox");
            }
        }

        public WpfTextDecorator WagonHoundVersionBox
        {
            get => _wagonHoundVersionBox;
            set
            {
                _wagonHoundVersionBox = value;
                OnPropertyChanged("WagonHoundVersionBox");
            }
        }

        /// <summary>
        /// Backed by _wagonHoundVersionsLabel, whose name is plural unlike the property.
        /// </summary>
        public WpfTextDecorator WagonHoundVersionLabel
        {
            get => _wagonHoundVersionsLabel;
            set
            {
                _wagonHoundVersionsLabel = value;
                OnPropertyChanged("WagonHoundVersionLabel");
            }
        }

        public WpfTextDecorator NorthForkVersionBox
        {
            get => _northForkVersionBox;
            set
            {
                _northForkVersionBox = value;
                OnPropertyChanged("NorthForkVersionBox");
            }
        }

        public WpfTextDecorator NorthForkVersionLabel
        {
            get => _northForkVersionsLabel;
            set
            {
                _northForkVersionsLabel = value;
                OnPropertyChanged("NorthForkVersionLabel");
            }
        }

        /// <summary>
        /// The laser power value has no visibility logic in Update; a null source chain leaves its
        /// Text null while the row stays visible.
        /// </summary>
        public WpfTextDecorator LaserPowerLabel
        {
            get => _laserPowerLabel;
            set
            {
                _laserPowerLabel = value;
                OnPropertyChanged("LaserPowerLabel");
            }
        }

        public WpfTextDecorator LaserPower
        {
            get => _laserPower;
            set
            {
                _laserPower = value;
                OnPropertyChanged("LaserPower");
            }
        }

        /// <summary>
        /// Section caption drawn in dark gray; MeasurementParamText carries the same resource
        /// string as a plain heading.
        /// </summary>
        public WpfTextDecorator MeasurementParametersLabel
        {
            get => _measurementParametersLabel;
            set
            {
                _measurementParametersLabel = value;
                OnPropertyChanged("MeasurementParametersLabel");
            }
        }

        public WpfTextDecorator IntegrationTimeLabel
        {
            get => _integrationTimeLabel;
            set
            {
                _integrationTimeLabel = value;
                OnPropertyChanged("IntegrationTimeLabel");
            }
        }

        /// <summary>
        /// Filled in Update with the "n2" format, so it always shows two decimals when a value
        /// exists.
        /// </summary>
        public WpfTextDecorator IntegrationTime
        {
            get => _integrationTime;
            set
            {
                _integrationTime = value;
                OnPropertyChanged("IntegrationTime");
            }
        }

        /// <summary>
        /// The Calibrated, Referenced and Baselined captions and values get their Visibility only
        /// in Init, from GlobalParams.IsVelvivel.
        /// </summary>
        public WpfTextDecorator CalibratedLabel
        {
            get => _calibratedLabel;
            set
            {
                _calibratedLabel = value;
                OnPropertyChanged("CalibratedLabel");
            }
        }

        public WpfTextDecorator ReferencedLabel
        {
            get => _referencedLabel;
            set
            {
                _referencedLabel = value;
                OnPropertyChanged("ReferencedLabel");
            }
        }

        public WpfTextDecorator BaselinedLabel
        {
            get => _baselinedLabel;
            set
            {
                _baselinedLabel = value;
                OnPropertyChanged("BaselinedLabel");
            }
        }

        public WpfTextDecorator Calibrated
        {
            get => _calibrated;
            set
            {
                _calibrated = value;
                OnPropertyChanged("Calibrated");
            }
        }

        public WpfTextDecorator Referenced
        {
            get => _referenced;
            set
            {
                _referenced = value;
                OnPropertyChanged("Referenced");
            }
        }

        public WpfTextDecorator Baselined
        {
            get => _baselined;
            set
            {
                _baselined = value;
                OnPropertyChanged("Baselined");
            }
        }

        /// <summary>
        /// Averages is the only measurement-parameter row whose visibility Update recomputes from
        /// its text.
        /// </summary>
        public WpfTextDecorator AveragesLabel
        {
            get => _averagesLabel;
            set
            {
                _averagesLabel = value;
                OnPropertyChanged("AveragesLabel");
            }
        }

        public WpfTextDecorator Averages
        {
            get => _averages;
            set
            {
                _averages = value;
                OnPropertyChanged("Averages");
            }
        }

        /// <summary>
        /// The three temperature pairs share the GlobalParams.IsVelvivel rule with the Calibrated
        /// group; their Visibility is fixed at construction.
        /// </summary>
        public WpfTextDecorator LaserTemperatureLabel
        {
            get => _laserTemperatureLabel;
            set
            {
                _laserTemperatureLabel = value;
                OnPropertyChanged("LaserTemperatureLabel");
            }
        }

        public WpfTextDecorator LaserTemperature
        {
            get => _laserTemperature;
            set
            {
                _laserTemperature = value;
                OnPropertyChanged("LaserTemperature");
            }
        }

        public WpfTextDecorator ImagerTemperature
        {
            get => _imagerTemperature;
            set
            {
                _imagerTemperature = value;
                OnPropertyChanged("ImagerTemperature");
            }
        }

        public WpfTextDecorator ImagerTemperatureLabel
        {
            get => _imagerTemperatureLabel;
            set
            {
                _imagerTemperatureLabel = value;
                OnPropertyChanged("ImagerTemperatureLabel");
            }
        }

        public WpfTextDecorator PcbTemperatureLabel
        {
            get => _pcbTemperatureLabel;
            set
            {
                _pcbTemperatureLabel = value;
                OnPropertyChanged("PcbTemperatureLabel");
            }
        }

        public WpfTextDecorator PcbTemperature
        {
            get => _pcbTemperature;
            set
            {
                _pcbTemperature = value;
                OnPropertyChanged("PcbTemperature");
            }
        }

        /// <summary>
        /// Heading for the instrument section; the same resource string is also InstrumentLabel's
        /// Text.
        /// </summary>
        public string InstrumentText
        {
            get => _instrumentText;
            set
            {
                _instrumentText = value;
                OnPropertyChanged("InstrumentText");
            }
        }

        /// <summary>
        /// Heading for the operating-procedure section.
        /// </summary>
        public string OpText
        {
            get => _opText;
            set
            {
                _opText = value;
                OnPropertyChanged("OpText");
            }
        }

        /// <summary>
        /// Heading for the measurement-parameters section; MeasurementParametersLabel shows the
        /// same resource text as a decorator.
        /// </summary>
        public string MeasurementParamText
        {
            get => _measurementParamText;
            set
            {
                _measurementParamText = value;
                OnPropertyChanged("MeasurementParamText");
            }
        }

        /// <summary>
        /// Heading for the smart-tip section.
        /// </summary>
        public string SmartTipText
        {
            get => _smartTipText;
            set
            {
                _smartTipText = value;
                OnPropertyChanged("SmartTipText");
            }
        }

        /// <summary>
        /// Creates every decorator once per instance. Captions get resource text and
        /// FontWeights.Normal, while value decorators start with default settings and receive Text
        /// later in Update. Visibility set here for the Calibrated, Referenced, Baselined and
        /// temperature rows is never revisited, so those rows stay as GlobalParams.IsVelvivel
        /// decided at construction time.
        /// </summary>
        private void Init()
        {
            ReferenceLabelDecorator = new WpfTextDecorator()
            {
                Text = SampleInfoStrings.Reference,
                FontWeight = FontWeights.Normal
            };

            // Setting DataContext to this makes the view's bindings resolve against this
            // instance's properties. The view exists before the decorators below are assigned, so
            // it relies on each setter's change notification to see each decorator as it arrives.
            UserControl = new SampleAcquisitionUc
            {
                DataContext = this
            };

            // Section heading strings; InstrumentText and MeasurementParamText repeat the captions
            // used by InstrumentLabel and MeasurementParametersLabel further down.
            InstrumentText = ComplianceWpfStrings.Instrument;
            OpText = ComplianceWpfStrings.OperatingProcedure;
            MeasurementParamText = ComplianceWpfStrings.MeasurementParameters;
            SmartTipText = ComplianceWpfStrings.SmartTip;

            OperatingProcedureLabel = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.OPName,
                FontWeight = FontWeights.Normal
            };

            // Value decorators are created empty here; Update fills their Text.
            OperatingProcedureName = new WpfTextDecorator();

            OperatingProcedureVersionLabel = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.OpVersion,
                FontWeight = FontWeights.Normal
            };

            OperatingProcedureVersion = new WpfTextDecorator();

            SmartSerialNumberLabel = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.SmartTipSerial,
                FontWeight = FontWeights.Normal
            };

            SmartSerialNumber = new WpfTextDecorator();

            SmartTypeLabel = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.SmartTipType,
                FontWeight = FontWeights.Normal
            };

            SmartType = new WpfTextDecorator();

            // The dark gray foreground sets this section caption apart from the normal row
            // captions.
            InstrumentLabel = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.Instrument,
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.DarkGray
            };

            // The model caption starts visible, but the first Update collapses it together with
            // Model when no model text is present.
            ModelLabel = new WpfTextDecorator()
            {
                Text = ComplianceWpfStrings.Model,
                FontWeight = FontWeights.Normal
            };

            Model = new WpfTextDecorator();

            SerialNumberLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.SerialNumber
            };

            SerialNumber = new WpfTextDecorator();

            LastCalibrationLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.LastCalibration
            };

            LastCalibration = new WpfTextDecorator();

            // Each version caption starts visible; Update hides it alongside its box when the
            // matching version string is null or empty.
            FoxCreekVersionLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.FoxCreekFirmwareVersion
            };

            FoxCreekVersionBox = new WpfTextDecorator();

            NorthForkVersionLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.NorthForkFirmwareVersion
            };

            NorthForkVersionBox = new WpfTextDecorator();

            WagonHoundVersionLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.WagonHoundFirmwareVersion
            };

            WagonHoundVersionBox = new WpfTextDecorator();

            KernelVersionLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.Kernel
            };

            KernelVersionBox = new WpfTextDecorator();

            LaserPowerLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.LaserPower,
            };

            LaserPower = new WpfTextDecorator();

            // A section caption with no value partner, drawn dark gray like InstrumentLabel.
            MeasurementParametersLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.MeasurementParameters,
                Foreground = Brushes.DarkGray,
            };

            IntegrationTimeLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.IntegrationTime,
            };

            IntegrationTime = new WpfTextDecorator();

            // When GlobalParams.IsVelvivel is true, this caption and its value start Collapsed,
            // which takes no layout space (Hidden would keep the space). Update still writes their
            // Text but never changes this Visibility.
            CalibratedLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.Calibrated,
                Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible
            };

            Calibrated = new WpfTextDecorator
            {
                Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible,
            };

            ReferencedLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.Referenced,
                Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible
            };

            Referenced = new WpfTextDecorator
            {
                Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible,
            };

            BaselinedLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.Baselined,
                Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible
            };

            Baselined = new WpfTextDecorator
            {
                Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible,
            };


            // Averages starts Visible regardless of GlobalParams.IsVelvivel. Unlike the rows
            // around it, Update then re-decides its visibility from its text.
            AveragesLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.Averages,
                Visibility = Visibility.Visible
            };

            Averages = new WpfTextDecorator
            {
                Visibility = Visibility.Visible,
            };

            // Temperature rows use the same GlobalParams.IsVelvivel rule, so with that flag set
            // all three pairs are collapsed for the life of this instance.
            LaserTemperatureLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.LaserTemp,
                Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible
            };

            LaserTemperature = new WpfTextDecorator { Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible };

            ImagerTemperatureLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.ImagerTemp,
                Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible
            };

            ImagerTemperature = new WpfTextDecorator { Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible };

            PcbTemperatureLabel = new WpfTextDecorator()
            {
                FontWeight = FontWeights.Normal,
                Text = ComplianceWpfStrings.PcbTemp,
                Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible
            };

            PcbTemperature = new WpfTextDecorator { Visibility = GlobalParams.IsVelvivel ? Visibility.Collapsed : Visibility.Visible };
        }

        /// <summary>
        /// Swaps in a new adapter and refreshes the existing decorators in place. The decorator
        /// objects are not replaced, so this call raises no property-level change notification.
        /// </summary>
        public void Update(SampleAdapter sampleAdapter)
        {
            _sampleAdapter = sampleAdapter;
            Update();
        }
        /// <summary>
        /// Copies sample data into the value decorators. Rows with show/hide logic are collapsed
        /// when their text is null or empty and made visible otherwise, so a later Update with data
        /// restores a row that an earlier Update hid. Null-conditional chains yield null when any
        /// link is null; lines without ?. require _sampleAdapter, its Sample,
        /// SampleSpectrometerData and SampleVersionData to be non-null.
        /// </summary>
        private void Update()
        {
            OperatingProcedureName.Text = _sampleAdapter?.Sample?.OperatingProcedure?.Name;
            // ?. short-circuits the whole chain, so a null OperatingProcedure gives null Text
            // instead of calling Version.ToString().
            OperatingProcedureVersion.Text = _sampleAdapter?.Sample?.OperatingProcedure?.Version.ToString();
            SmartSerialNumber.Text = _sampleAdapter?.Sample?.SmartTip?.SerialNumber;
            // SmartType shows the tip's Title, not a type field.
            SmartType.Text = _sampleAdapter?.Sample?.SmartTip?.Title;


            // Model is the only instrument row here that hides when empty; the serial number and
            // last calibration rows stay visible even with null text.
            Model.Text = _sampleAdapter?.Sample?.SampleSpectrometerData?.Model;

            // Caption and value collapse together, so a missing model leaves no stray caption.
            if (Model.Text.IsNullOrEmpty())
            {
                ModelLabel.Visibility = Visibility.Collapsed;
                Model.Visibility = Visibility.Collapsed;
            }
            else
            {
                ModelLabel.Visibility = Visibility.Visible;
                Model.Visibility = Visibility.Visible;
            }
            SerialNumber.Text = _sampleAdapter?.Sample?.SampleSpectrometerData?.SerialNumber;
            // These are direct dereferences: a null adapter, Sample or SampleSpectrometerData
            // throws here instead of giving null text. The stored calibration time is wrapped in
            // GlobalDateTime, and its ToString supplies the shown text.
            LastCalibration.Text = new GlobalDateTime(_sampleAdapter.Sample.SampleSpectrometerData.LastCalibrationDateTime)
                .ToString();
            // Each of the four version rows collapses when its text is null or empty, so an
            // instrument that reports only some components shows just those rows.
            // SampleVersionData is dereferenced without ?. and must be non-null.
            FoxCreekVersionBox.Text = _sampleAdapter.Sample.SampleVersionData.MqxFoxCreekVersion;

            if (FoxCreekVersionBox.Text.IsNullOrEmpty())
            {
                FoxCreekVersionBox.Visibility = Visibility.Collapsed;
                FoxCreekVersionLabel.Visibility = Visibility.Collapsed;
            }
            else
            {
                FoxCreekVersionBox.Visibility = Visibility.Visible;
                FoxCreekVersionLabel.Visibility = Visibility.Visible;
            }

            NorthForkVersionBox.Text = _sampleAdapter.Sample.SampleVersionData.VcommNorthForkVersion;

            if (NorthForkVersionBox.Text.IsNullOrEmpty())
            {
                NorthForkVersionBox.Visibility = Visibility.Collapsed;
                NorthForkVersionLabel.Visibility = Visibility.Collapsed;
            }
            else
            {
                NorthForkVersionBox.Visibility = Visibility.Visible;
                NorthForkVersionLabel.Visibility = Visibility.Visible;
            }

            WagonHoundVersionBox.Text = _sampleAdapter.Sample.SampleVersionData.WagonHoundVersion;

            if (WagonHoundVersionBox.Text.IsNullOrEmpty())
            {
                WagonHoundVersionBox.Visibility = Visibility.Collapsed;
                WagonHoundVersionLabel.Visibility = Visibility.Collapsed;
            }
            else
            {
                WagonHoundVersionBox.Visibility = Visibility.Visible;
                WagonHoundVersionLabel.Visibility = Visibility.Visible;
            }

            KernelVersionBox.Text = _sampleAdapter.Sample.SampleVersionData.KernelVersion;

            if (KernelVersionBox.Text.IsNullOrEmpty())
            {
                KernelVersionBox.Visibility = Visibility.Collapsed;
                KernelVersionLabel.Visibility = Visibility.Collapsed;
            }
            else
            {
                KernelVersionBox.Visibility = Visibility.Visible;
                KernelVersionLabel.Visibility = Visibility.Visible;
            }

            // If AcquisitionMethod or any earlier link is null, the chain yields null,
            // IsNullOrEmpty holds and both Averages and its caption collapse. Otherwise the row
            // shows whatever InternalAverages.ToString() returns, unless that text is empty.
            Averages.Text = _sampleAdapter?.Sample?.OperatingProcedure?.AcquisitionMethod?.InternalAverages.ToString();

            if (Averages.Text.IsNullOrEmpty())
            {
                Averages.Visibility = Visibility.Collapsed;
                AveragesLabel.Visibility = Visibility.Collapsed;
            }
            else
            {
                Averages.Visibility = Visibility.Visible;
                AveragesLabel.Visibility = Visibility.Visible;
            }

            // This row and the rows below have no visibility logic in Update; a null chain just
            // leaves the Text null.
            LaserPower.Text = _sampleAdapter?.Sample?.OperatingProcedure?.AcquisitionMethod?.LaserPower.ToString();
            // Format "n2" gives two decimals with group separators in the current culture; for
            // example, 1234.5 becomes "1,234.50" under en-US and 0.5 becomes "0.50".
            IntegrationTime.Text = _sampleAdapter?.Sample?.OperatingProcedure?.AcquisitionMethod?.IntegrationTime.ToString("n2");
            // Only _sampleAdapter.Sample is dereferenced directly here. From OperatingProcedure
            // on, the chain is null-conditional, so a missing procedure or method leaves these
            // texts null.
            Calibrated.Text = _sampleAdapter.Sample.OperatingProcedure?.AcquisitionMethod?.Calibrated.ToString();
            Referenced.Text = _sampleAdapter.Sample.OperatingProcedure?.AcquisitionMethod?.Reference.ToString();
            // Baselined reads from PostProcessing, not from AcquisitionMethod like the two lines
            // above.
            Baselined .Text = _sampleAdapter.Sample.OperatingProcedure?.PostProcessing?.Baseline.ToString();

            // Temperatures are written even when Init collapsed these rows because of
            // GlobalParams.IsVelvivel; in that case the text is stored but not shown.
            LaserTemperature.Text = _sampleAdapter?.Sample?.SampleSpectrometerData?.LaserTemperature.ToString();
            ImagerTemperature.Text = _sampleAdapter?.Sample?.SampleSpectrometerData?.ImagerTemperature.ToString();
            PcbTemperature.Text = _sampleAdapter?.Sample?.SampleSpectrometerData?.PcbTemperature.ToString();
        }
    }
}
