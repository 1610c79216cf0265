/*
 * Backs the editable sample-details panel. The constructor builds a label and box decorator for
 * each field, fills them from the sample held by SampleAdapter, and the created SampleDataUc binds
 * to them. Each editable box's TextChanged handler compares the typed text with the stored sample
 * value, sets that box's IsDirty and notifies SaveEnabled, so Save is offered only while something
 * differs. SaveSample writes the box texts back into the sample, stamps the modification time,
 * raises SaveEvent and clears the dirty flags. GenerateReport asks for a target file and then
 * writes a report along one of two paths chosen by GlobalParams.IsVelvivel.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using WpfComponents.UserControls.Info;
using Torratra.DataTypes;
using Torratra.DataTypes.Sample;
using Torratra.Records;
using WpfComponents.BaseWpfDecorators;
using System.Windows.Controls;
using ComplianceWpf.WpfObjects;
using Microsoft.Win32;
using Torratra.Common;
using Torratra.Compliance;
using Controllers;
using System.Windows.Resources;
using Torratra.Helpers;
using Torratra.Compliance.Resources;

namespace ComplianceWpf.ViewModels
{
    public class SampleDataViewModel : ViewModelBase
    {
        private UserControl _userControl;
        /// <summary>
        /// Every read and write in this class goes through SampleAdapter.Sample; saving edits that
        /// sample object in place rather than building a new one.
        /// </summary>
        public readonly SampleAdapter SampleAdapter;

        /// <summary>
        /// Raised after every confirmed save, in both builds, with the sample's id as the event
        /// argument.
        /// </summary>
        public TypedEventSource SaveEvent = new TypedEventSource();
        private string _sectionTitle;

        private WpfTextDecorator _nameLabelDecorator;
        private WpfTextBoxDecorator _nameBoxDecorator;

        private WpfTextDecorator _batchIdLabelDecorator;
        private WpfTextBoxDecorator _batchIdBoxDecorator;

        private WpfTextDecorator _containerLabelDecorator;
        private WpfTextBoxDecorator _containerBoxDecorator;

        private WpfTextDecorator _detailsLabelDecorator;
        private WpfTextBoxDecorator _detailsBoxDecorator;

        /// <summary>
        /// Assigned from outside by the info window after construction and null when no signatures
        /// were fetched; only the PDF branch of GenerateReport reads it.
        /// </summary>
        internal List<SignatureAdapter> SampleSignatures;

        public SampleDataViewModel(SampleAdapter sampleAdapter)
        {
            SampleAdapter = sampleAdapter;
            // Init must come first, because UpdateSample writes into the decorators that Init
            // creates and would hit null references otherwise.
            Init();
            UpdateSample();
        }

        public RelayCommand<object> SaveSampleCommand { get; set; }
        public RelayCommand<object> GenerateReportCommand { get; set; }

        public UserControl UserControl
        {
            get { return _userControl; }
            set
            {
                _userControl = value;
                OnPropertyChanged("UserControl");
            }
        }

        /// <summary>
        /// Yields null when the ComplianceController singleton isn't valid; GenerateReport guards
        /// its call with ?. for that case.
        /// </summary>
        private SampleController SampleController
        {
            get
            {
                if (!ComplianceController.SingletonValid()) return null;
                return ComplianceController.Singleton().SampleController ?? null;
            }
        }

        public string SampleInfo { get { return ComplianceWpf.Resources.SampleInfoStrings.SampleInfo; } }
        public string SampleMetaData { get { return ComplianceWpf.Resources.SampleInfoStrings.SampleMetaData; } }

        public WpfTextDecorator NameLabelDecorator
        {
            get { return _nameLabelDecorator; }
            set
            {
                _nameLabelDecorator = value;
                OnPropertyChanged("NameLabelDecorator");
            }
        }

        public WpfTextBoxDecorator NameBoxDecorator
        {
            get { return _nameBoxDecorator; }
            set
            {
                _nameBoxDecorator = value;
                OnPropertyChanged("NameBoxDecorator");
            }
        }

        public WpfTextDecorator SampleBatchIdLabel
        {
            get { return _batchIdLabelDecorator; }
            set
            {
                _batchIdLabelDecorator = value;
                OnPropertyChanged("SampleBatchIdLabel");
            }
        }

        public WpfTextBoxDecorator SampleBatchIdBox
        {
            get { return _batchIdBoxDecorator; }
            set
            {
                _batchIdBoxDecorator = value;
                OnPropertyChanged("SampleBatchIdBox");
            }
        }

        public WpfTextDecorator SampleContainerLabel
        {
            get { return _containerLabelDecorator; }
            set
            {
                _containerLabelDecorator = value;
                OnPropertyChanged("SampleContainerLabel");
            }
        }

        public WpfTextBoxDecorator SampleContainerBox
        {
            get { return _containerBoxDecorator; }
            set
            {
                _containerBoxDecorator = value;
                OnPropertyChanged("SampleContainerBox");
            }
        }

        public WpfTextDecorator DetailsLabelDecorator
        {
            get { return _detailsLabelDecorator; }
            set
            {
                _detailsLabelDecorator = value;
                OnPropertyChanged("DetailsLabelDecorator");
            }
        }

        public WpfTextBoxDecorator DetailsBoxDecorator
        {
            get { return _detailsBoxDecorator; }
            set
            {
                _detailsBoxDecorator = value;
                OnPropertyChanged("DetailsBoxDecorator");
            }
        }

        /// <summary>
        /// Version, last-modified time and id use plain text decorators and are display-only, while
        /// lot id gets a text box and is editable like the other metadata.
        /// </summary>
        public WpfTextDecorator SampleVersionLabel { get; set; }
        public WpfTextDecorator SampleVersionBox { get; set; }

        public WpfTextDecorator SampleLastModifiedLabel { get; set; }
        public WpfTextDecorator SampleLastModifiedBox { get; set; }

        public WpfTextDecorator SampleGuidLabel { get; set; }
        public WpfTextDecorator SampleGuidBox { get; set; }

        public WpfTextDecorator SampleLotIdLabel { get; set; }
        public WpfTextBoxDecorator SampleLotIdBox { get; set; }

        /// <summary>
        /// Computed on each read; the TextChanged handlers and SaveSample raise the change
        /// notification. A container edit counts only while SignatureLevel is below 1, so with
        /// SignatureLevel 1 and only the container changed this returns false.
        /// </summary>
        public bool SaveEnabled
        {
            get
            {
                return DetailsBoxDecorator.IsDirty || NameBoxDecorator.IsDirty || SampleLotIdBox.IsDirty ||
                        SampleBatchIdBox.IsDirty || (SampleContainerBox.IsDirty && SampleAdapter.SignatureLevel < 1);
            }
        }

        /// <summary>
        /// The save dialog runs first, and the report is written only if it succeeds; the target
        /// path is then read from RecordHandler.LastSaveFilePath.
        /// </summary>
        private void GenerateReport(object param)
        {
            var generator = new ReportGenerator();
            var handler = new RecordHandler();
            // For a sample named Aspirin at version 3 this gives "Aspirin_", the Version resource
            // text, "-3_", the Sample resource text, "_" and the current UTC time as two-digit
            // year, month, day, hour, minute and second joined by underscores.
            var sampleName = $"{SampleAdapter.Sample.Name}_{ComplianceWpf.Resources.SampleInfoStrings.Version}-{SampleAdapter.Sample.Version}_{ComplianceWpf.Resources.SampleInfoStrings.Sample}_{DateTime.UtcNow.ToString("yy_MM_dd_HH_mm_ss")}";
            var err = new ERR(false);
            if (handler.SaveReportDialog(err, sampleName).IsAnError) return;

            // This branch hands ReportController the sample and the base signatures looked up by
            // sample id, which are null when no controller is available, then returns so the PDF
            // branch below is skipped.
            if (GlobalParams.IsVelvivel)
            {
                ReportController.Singleton().SampleReport(RecordHandler.LastSaveFilePath,
                    SampleAdapter.Sample,
                    SampleController?.GetBaseSignatures(SampleAdapter.Sample.SampleId));
                return;
            }

            // The other branch converts the sample to a spectrum item and writes a PDF with
            // whatever SampleSignatures currently holds.
            generator.PdfReport(SampleAdapter.Sample.ToSpectrumItem(), RecordHandler.LastSaveFilePath, SampleSignatures);
        }

        private void SaveSample(object param)
        {
            // the comment window and the author need the compliance database: the plain build saves straight away
            var saveWindow = !GlobalParams.IsVelvivel ? null : new SaveCommentWindow(SampleAdapter.Sample, false)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // Proceeds when there is no comment window (plain build) or when the user confirms it;
            // a cancelled window leaves the sample and dirty flags untouched.
            if (saveWindow == null || saveWindow.ShowCommentWindow())
            {
                SampleAdapter.Sample.SampleMetaData.Comment = DetailsBoxDecorator.Text;
                // Trimmed at both ends, the same way NameTextChanged trims before comparing, so
                // the stored name matches what the dirty check saw.
                SampleAdapter.Sample.Name = NameBoxDecorator.Text.TrimStart().TrimEnd();
                SampleAdapter.Sample.SampleMetaData.LotId = SampleLotIdBox.Text;
                SampleAdapter.Sample.SampleMetaData.BatchId = SampleBatchIdBox.Text;
                SampleAdapter.Sample.SampleMetaData.Container = SampleContainerBox.Text;

                // Stamped before the build check, so the plain build also updates the modification
                // time on the in-memory sample.
                SampleAdapter.Sample.ComplianceMetaData.LastModified = new GlobalDateTime(true).UnixTime;

                if (GlobalParams.IsVelvivel)
                {
                    SampleAdapter.Sample.ComplianceMetaData.Author = new Torratra.DataTypes.User
                    {
                        UserGuid = ComplianceController.Singleton().CurrentUser.UserId.ToString(),
                        UserName = ComplianceController.Singleton().CurrentUser.UserName,
                        FullName = ComplianceController.Singleton().CurrentUser.FullName,
                        GroupId = ComplianceController.Singleton().CurrentUser.GroupId
                    };
                    // The cast expects the comment window's DataContext to be a
                    // SaveCommentViewModel; the comment is set on the controller before EditSample
                    // is called.
                    SampleController.SaveComment = ((SaveCommentViewModel)saveWindow.DataContext).DescriptionBox.Text;
                    SampleController.EditSample(SampleAdapter.Sample);
                }

                // Raised after the sample holds the new values, so listeners see the edited fields
                // and timestamp.
                SaveEvent.RaiseInvoked(new TypedEventArgs<Object>(SampleAdapter.SampleId));
                // The stored values now equal the box texts, so clearing every flag and notifying
                // SaveEnabled turns Save off until the next edit.
                DetailsBoxDecorator.IsDirty = false;
                NameBoxDecorator.IsDirty = false;
                SampleLotIdBox.IsDirty = false;
                SampleBatchIdBox.IsDirty = false;
                SampleContainerBox.IsDirty = false;
                OnPropertyChanged("SaveEnabled");
            }
        }

        private void Init()
        {
            // The control's DataContext is this view model, so its bindings resolve against the
            // decorator properties below.
            UserControl = new SampleDataUc() { DataContext = this };
            SaveSampleCommand = new RelayCommand<object>(SaveSample);
            GenerateReportCommand = new RelayCommand<object>(GenerateReport);

            // Descriptors
            NameLabelDecorator = new WpfTextDecorator
            {
                Text = ComplianceWpf.Resources.SampleInfoStrings.SampleName,
                FontWeight = System.Windows.FontWeights.Normal
            };

            // Only the name box carries a validation rule, Rules.ValidateGenericName, with
            // InvalidEntry as its message; the other editable boxes only track changes.
            NameBoxDecorator = new WpfTextBoxDecorator
            {
                ValidateTextFunc = Rules.ValidateGenericName,
                TextChanged = NameTextChanged,
                ValidateTextMessage = ComplianceWpfStrings.InvalidEntry
            };

            DetailsLabelDecorator = new WpfTextDecorator
            {
                Text = ComplianceWpf.Resources.SampleInfoStrings.Comments,
                FontWeight = System.Windows.FontWeights.Normal
            };

            DetailsBoxDecorator = new WpfTextBoxDecorator
            {
                TextChanged = DetailsTextChanged
            };

            SampleVersionLabel = new WpfTextDecorator
            {
                Text = ComplianceWpf.Resources.SampleInfoStrings.Version,
                FontWeight = System.Windows.FontWeights.Normal
            };

            SampleVersionBox = new WpfTextDecorator();

            SampleLastModifiedLabel = new WpfTextDecorator
            {
                Text = ComplianceWpf.Resources.SampleInfoStrings.LastModified,
                FontWeight = System.Windows.FontWeights.Normal
            };

            SampleLastModifiedBox = new WpfTextDecorator();

            SampleGuidLabel = new WpfTextDecorator
            {
                Text = ComplianceWpf.Resources.SampleInfoStrings.Guid,
                FontWeight = System.Windows.FontWeights.Normal
            };

            SampleGuidBox = new WpfTextDecorator();

            SampleLotIdLabel = new WpfTextDecorator
            {
                Text = ComplianceWpf.Resources.SampleInfoStrings.LotId,
                FontWeight = System.Windows.FontWeights.Normal
            };

            SampleLotIdBox = new WpfTextBoxDecorator
            {
                TextChanged = LotIdTextChanged
            };

            SampleBatchIdLabel = new WpfTextDecorator
            {
                Text = ComplianceWpf.Resources.SampleInfoStrings.BatchId,
                FontWeight = System.Windows.FontWeights.Normal
            };

            SampleBatchIdBox = new WpfTextBoxDecorator
            {
                TextChanged = BatchIdChanged
            };

            SampleContainerLabel = new WpfTextDecorator
            {
                Text = ComplianceWpf.Resources.SampleInfoStrings.Container,
                FontWeight = System.Windows.FontWeights.Normal
            };

            SampleContainerBox = new WpfTextBoxDecorator
            {
                TextChanged = ContainerIdChanged
            };
        }

        /// <summary>
        /// Dirty when the text differs from the stored comment, unless both are null or empty: a
        /// stored null comment and an empty box compare unequal, but since both are empty the box
        /// stays clean.
        /// </summary>
        private bool DetailsTextChanged(string val)
        {
            DetailsBoxDecorator.IsDirty = val != SampleAdapter.Sample.SampleMetaData.Comment
                && (!val.IsNullOrEmpty() || !SampleAdapter.Sample.SampleMetaData.Comment.IsNullOrEmpty());

            OnNamedPropertyChanged("SaveEnabled");
            return true;

        }

        /// <summary>
        /// The typed text is trimmed before comparing, so with a stored name of "Aspirin" the text
        /// " Aspirin " is not dirty; an empty text is never dirty, so clearing the name alone
        /// cannot enable Save.
        /// </summary>
        private bool NameTextChanged(string val)
        {
            NameBoxDecorator.IsDirty = val.TrimStart().TrimEnd() != SampleAdapter.Sample.Name && !val.IsNullOrEmpty();
            OnNamedPropertyChanged("SaveEnabled");
            return true;
        }

        /// <summary>
        /// Same rule as the comments box: differs from the stored lot id and not both null or
        /// empty.
        /// </summary>
        private bool LotIdTextChanged(string val)
        {
            SampleLotIdBox.IsDirty = val != SampleAdapter.Sample.SampleMetaData.LotId
                && (!val.IsNullOrEmpty() || !SampleAdapter.Sample.SampleMetaData.LotId.IsNullOrEmpty());

            OnNamedPropertyChanged("SaveEnabled");
            return true;
        }

        /// <summary>
        /// Same rule as the comments box, applied to the stored batch id.
        /// </summary>
        private bool BatchIdChanged(string val)
        {
            SampleBatchIdBox.IsDirty = val != SampleAdapter.Sample.SampleMetaData.BatchId
                && (!val.IsNullOrEmpty() || !SampleAdapter.Sample.SampleMetaData.BatchId.IsNullOrEmpty());

            OnNamedPropertyChanged("SaveEnabled");
            return true;
        }

        /// <summary>
        /// Same rule as the comments box; SaveEnabled honours this flag only while the sample is
        /// unsigned.
        /// </summary>
        private bool ContainerIdChanged(string val)
        {
            SampleContainerBox.IsDirty = val != SampleAdapter.Sample.SampleMetaData.Container
                && (!val.IsNullOrEmpty() || !SampleAdapter.Sample.SampleMetaData.Container.IsNullOrEmpty());

            OnNamedPropertyChanged("SaveEnabled");
            return true;
        }

        /// <summary>
        /// Copies the sample into the boxes; null lot, batch and container values are shown as
        /// empty strings, while the comment is assigned as it is.
        /// </summary>
        private void UpdateSample()
        {
            NameBoxDecorator.Text = SampleAdapter.Sample.Name;
            SampleVersionBox.Text = SampleAdapter.Sample.Version.ToString();
            SampleLastModifiedBox.Text = new GlobalDateTime(SampleAdapter.Sample.ComplianceMetaData.LastModified).ToString();
            SampleGuidBox.Text = SampleAdapter.Sample.SampleId.ToString();
            
            SampleLotIdBox.Text = (SampleAdapter.Sample.SampleMetaData.LotId != null) ? SampleAdapter.Sample.SampleMetaData.LotId.ToString() : String.Empty;
            SampleBatchIdBox.Text = (SampleAdapter.Sample.SampleMetaData.BatchId != null) ? SampleAdapter.Sample.SampleMetaData.BatchId.ToString() : String.Empty;
            SampleContainerBox.Text = (SampleAdapter.Sample.SampleMetaData.Container != null) ? SampleAdapter.Sample.SampleMetaData.Container.ToString() : String.Empty;

            DetailsBoxDecorator.Text = SampleAdapter.Sample.SampleMetaData.Comment;
            // Any non-zero signature level locks all five editable boxes and level 0 unlocks them,
            // so each load sets the enabled state explicitly either way.
            if (SampleAdapter.SignatureLevel != 0)
            {
                NameBoxDecorator.Enabled = false;
                DetailsBoxDecorator.Enabled = false;
                SampleLotIdBox.Enabled = false;
                SampleBatchIdBox.Enabled = false;
                SampleContainerBox.Enabled = false;
            }
            else
            {
                NameBoxDecorator.Enabled = true;
                DetailsBoxDecorator.Enabled = true;
                SampleLotIdBox.Enabled = true;
                SampleBatchIdBox.Enabled = true;
                SampleContainerBox.Enabled = true;
            }
        }
    }
}
