using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Collections.Specialized;
using System.Linq;

namespace IxbeRo.DataTypes
{

    /// <summary>
    /// DataSet encapsulating a the collection of measurements and their characteristics.
    /// </summary>
    /// <seealso cref="System.Collections.ObjectModel.ObservableCollection{ISample}" />
    [DataContract]
    [JsonObject]
    public class DataSet : ObservableCollection<ISample>, IDataSet
    {


        /// <summary>
        /// A readonly field still gets its value back from the serializer, so a dataset keeps its
        /// identifier across saving and loading.
        /// </summary>
        [DataMember] private readonly Guid _datasetGUID;
        
        [DataMember] private string _name = "na";
        
        [DataMember] private string _author = "na";
        
        [DataMember] private string _description = "na";
        
        [DataMember] private string _yAxisLabel = "unknown";

        [DataMember] private string _xAxisLabel = "unknown";

        /// <summary>
        /// The history is serialized with the data, so it survives saving and loading.
        /// </summary>
        [DataMember] private List<Tuple<DateTime, string>> _history = new List<Tuple<DateTime, string>>();

        /// <summary>
        /// These three dictionaries are keyed by sample Identifier, not by the sample object. This
        /// is why two samples with the same Identifier are refused.
        /// </summary>
        [DataMember] private Dictionary<string, bool> _isIncluded = new Dictionary<string, bool>();

        [DataMember] private Dictionary<string, string> _classAssignementReferenceValue = new Dictionary<string, string>();

        [DataMember] private Dictionary<string, double> _regressionReferenceValue = new Dictionary<string, double>();

        /// <summary>
        /// This flag is not serialized, so it is false after loading.
        /// </summary>
        private bool _supressHistory;

        /// <summary>
        /// Name of the dataset.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                UpdateHistory($"dataset name changed to {_name}");
            }
        }



        /// <summary>
        /// Gets or sets the author of the dataset.
        /// </summary>
        public string Author
        {
            get { return _author; }
            set
            {
                _author = value;
                UpdateHistory($"author changed to {_author}");
            }
        }



        /// <summary>
        /// Gets or sets the description of the dataset.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                UpdateHistory("DatasetDescription changed");
            }
        }


        /// <summary>
        /// Gets the history as a formatted text.
        /// </summary>
        public string HistoryToString
        {
            get
            {
                // Each entry prints as a tuple, giving the timestamp and message in parentheses,
                // one per line.
                string text = "";
                foreach (var h in _history)
                {
                    text += $"{h}\n";
                }
                return text;
            }
        }

        /// <summary>
        /// Gets the history as a list of tupels of timestamps and description.
        /// </summary>
        public List<Tuple<DateTime, string>> History => _history;


        /// <summary>
        /// Gets the x axis scale.
        /// </summary>
        [DataMember] public IAxisScale XAxisScale { get; private set; }

        /// <summary>
        /// Gets the x axis label.
        /// </summary>
        public string XAxisLabel
        {
            get { return _xAxisLabel; }
            set
            {
                _xAxisLabel = value;
                UpdateHistory($"x-axis label changed to {_xAxisLabel}");
            }
        }

        /// <summary>
        /// Gets the y axis label.
        /// </summary>
        public string YAxisLabel
        {
            get { return _yAxisLabel; }
            set
            {
                _yAxisLabel = value;
                UpdateHistory($"y-axis label changed to {_yAxisLabel}");
            }
        }

        /// <summary>
        /// Gets the number of variables included in the data set.
        /// </summary>
        public int VariableCount => XAxisScale.VariableCount;


        /// <summary>
        /// Gets the number of samples included in the dataset.
        /// </summary>
        public new int Count => base.Count;

        /// <summary>
        /// Gets the value at given index in the specified sample.
        /// </summary>
        /// <param name="sampleNumber">The index of the sample.</param>
        /// <param name="variable">The index of the variable</param>
        /// <returns>The value at the selected index.</returns>
        public double getValueAt(int sampleNumber, int variable)
        {
            // No bounds are checked here. A bad index throws from the indexer or from the sample's
            // data.
            return this[sampleNumber].Data[variable];
        }


        /// <summary>
        /// Gets the unique identification number of the dataset.
        /// </summary>
        public Guid DatasetGUID => _datasetGUID;



        /// <summary>
        /// Initializes a new instance of the <see cref="DataSet" /> class.
        /// </summary>
        /// <param name="datasetName">Name of the dataset.</param>
        /// <param name="author">The author of the dataset.</param>
        /// <param name="xAxisscale">The axis scale for the x axis.</param>
        public DataSet(string datasetName, string author, IAxisScale xAxisscale)
        {

            // The setters below each log a change, so a new dataset's history starts with "Dataset
            // created", then the name entry, then the author entry.
            UpdateHistory("Dataset created");
            Name = datasetName;
            Author = author;
            // The scale must be set before any sample arrives, because added samples are checked
            // against its VariableCount.
            XAxisScale = xAxisscale;
            _datasetGUID = Guid.NewGuid();


            // This handler validates each added sample. It must be attached before the
            // constructors that add samples run their bodies.
            CollectionChanged += listChanged;
        }

        /// <summary>
        /// Attaches the collection change handler after deserialization.
        /// </summary>
        /// <param name="context">The streaming context.</param>
        [OnDeserialized]
        private void AttachListChangedAfterDeserialization(StreamingContext context)
        {
            // Removing before adding keeps the handler attached exactly once, whether or not a
            // constructor already attached it.
            CollectionChanged -= listChanged;
            CollectionChanged += listChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSet" /> class.
        /// </summary>
        /// <param name="datasetName">Name of the dataset.</param>
        /// <param name="author">The author of the dataset.</param>
        /// <param name="xAxisscale">The axis scale for the x axis.</param>
        /// <param name="samples"> samples to add to the dataset</param>
        /// <exception cref="System.ArgumentException">If a sample is not valid to the current datasets parameters. <see cref="Collection{ISample}.Add(ISample)"/></exception>
        public DataSet(string datasetName, string author, IAxisScale xAxisscale, IList<ISample> samples)
            : this(datasetName, author, xAxisscale)
        {
            // Each Add is validated. The first invalid sample throws out of the constructor.
            foreach (var sample in samples)
                Add(sample);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="DataSet" /> class.
        /// </summary>
        /// <param name="datasetName">Name of the dataset.</param>
        /// <param name="author">The author of the dataset.</param>
        /// <param name="xAxisscale">The axis scale for the x axis.</param>
        /// <param name="samples"> samples to add to the dataset</param>
        /// <param name="referenceClass">The reference class assigned to the samples</param>
        public DataSet(string datasetName, string author, IAxisScale xAxisscale, IList<ISample> samples, string referenceClass)
            : this(datasetName, author, xAxisscale, samples)
        {
            // Every sample gets the same class, which satisfies the single-class rule checked in
            // Validate.
            foreach (var s in samples)
            {
                SetReferenceClassAssignment(s, referenceClass);
            }
        }

        /// <summary>
        /// Sets the include state.
        /// </summary>
        /// <param name="sample">The sample to change.</param>
        /// <param name="includedState">if set to <c>true</c> [included state].</param>
        /// <exception cref="ArgumentException">If  sample does not exist in the dataset</exception>
        public void SetIncluded(ISample sample, bool includedState)
        {
            if (!Contains(sample))
                throw new ArgumentException("Element does not exist in collection");
            // Contains compares sample objects, but the stored state is keyed by Identifier.
            _isIncluded[sample.Identifier] = includedState;
            UpdateHistory(sample.Identifier + " isIncluded = " + includedState.ToString());
        }


        /// <summary>
        /// Determines whether the specified sample is included.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <returns>
        ///   <c>true</c> if the specified sample is included; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentException">If  sample does not exist in the dataset</exception>
        public bool IsIncluded(ISample sample)
        {
            if (!Contains(sample))
                throw new ArgumentException("Element does not exist in collection");
            return _isIncluded[sample.Identifier];
        }

        /// <summary>
        /// Determines whether the specified sample is included.
        /// </summary>
        /// <param name="sampleIndex">The sample index</param>
        /// <returns>
        ///   <c>true</c> if the specified sample is included; otherwise, <c>false</c>.
        /// </returns>
        public bool IsIncluded(int sampleIndex)
        {
            // Unlike the overload taking a sample, this one skips the membership check. An index
            // out of range throws from the indexer.
            return _isIncluded[this[sampleIndex].Identifier];
        }

        /// <summary>
        /// Gets the included count.
        /// </summary>
        /// <value>
        /// The included count.
        /// </value>
        public int CountIncluded
        {
            get
            {
                var count = 0;
                for (int i = 0; i < Count; i++)
                {
                    if (IsIncluded(i))
                        count++;
                }
                return count;
            }
        }

        string IDataSet.HistoryToString => HistoryToString;

        IAxisScale IDataSet.XAxisScale => XAxisScale;

        Guid IDataSet.DatasetGUID => DatasetGUID;

        /// <summary>
        /// Sets the reference class assignment.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <param name="classAssignment">The class assignment.</param>
        /// <exception cref="ArgumentException">If  sample does not exist in the dataset</exception>
        public void SetReferenceClassAssignment(ISample sample, string classAssignment)
        {
            if (!Contains(sample))
                throw new ArgumentException("Element does not exist in collection");
            _classAssignementReferenceValue[sample.Identifier] = classAssignment;
            UpdateHistory(sample.Identifier + " class assignement set to = " + classAssignment);
        }

        /// <summary>
        /// Gets the reference class assignment for a sample.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">If  sample does not exist in the dataset</exception>
        public string GetReferenceClassAssignment(ISample sample)
        {
            if (!Contains(sample))
                throw new ArgumentException("Element does not exist in collection");
            return _classAssignementReferenceValue[sample.Identifier];
        }

        /// <summary>
        /// Sets the regression reference value.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <param name="referenceValue">The reference value.</param>
        /// <exception cref="ArgumentException">If  sample does not exist in the dataset</exception>
        public void SetRegressionReferenceValue(ISample sample, double referenceValue)
        {
            if (!Contains(sample))
                throw new ArgumentException("Element does not exist in collection");
            _regressionReferenceValue[sample.Identifier] = referenceValue;
            UpdateHistory(sample.Identifier + " reference value set to = " + referenceValue.ToString());
        }


        /// <summary>
        /// Gets the regression reference value.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">If  sample does not exist in the dataset</exception>
        public double GetRegressionReferenceValue(ISample sample)
        {
            if (!Contains(sample))
                throw new ArgumentException("Element does not exist in collection");
            return _regressionReferenceValue[sample.Identifier];
        }


        /// <summary>
        /// Gets the identifier at the specified sample index.
        /// </summary>
        /// <param name="sampleIndex">Index of the sample.</param>
        /// <returns></returns>
        public string GetIdentifierAt(int sampleIndex)
        {
            return this[sampleIndex].Identifier;
        }


        /// <summary>
        /// Determines whether the DataSet passes the validation for the given purpose.
        /// </summary>
        /// <param name="mode">The DatasetValidationMode.</param>
        /// <exception cref="DataSet.DatasetValidationException">If data set does not pass validation</exception>
        /// <exception cref="System.NotImplementedException">If mode is BuildRegressionModel</exception>
        public void Validate(DatasetValidationMode mode)
        {
            if (Count == 0)
                throw new DatasetValidationException("Dataset is empty");


            int sampleCount = 0;
            foreach (var s in this)
            {
                if (IsIncluded(s))
                    sampleCount++;
            }

            if (sampleCount == 0)
                throw new DatasetValidationException("No samples included");

            switch (mode)
            {
                case DatasetValidationMode.BuildClassificationModel:
                    // The first sample's class becomes the reference even if that sample is
                    // excluded. All samples are compared, included or not.
                    string assignement = GetReferenceClassAssignment(this[0]);

                    foreach (var sample in this)
                    {
                        // Samples start with a null class when added, so any sample never assigned
                        // one fails here.
                        if (GetReferenceClassAssignment(sample) == null)
                        {
                            throw new DatasetValidationException("Samples with missing class assignments found. " +
                                                                 "Invalid for Classification Model");
                        }
                        // String inequality compares values. With classes "A", "A" and "B", the
                        // third sample raises the multiple-assignment error.
                        if (GetReferenceClassAssignment(sample) != assignement)
                        {
                            throw new DatasetValidationException("Multiple class assignments found. All samples must " +
                                                                 "have the same class assignment");
                        }

                    }
                    break;
                case DatasetValidationMode.BuildRegressionModel:
                    throw new NotImplementedException();
                // Prediction needs only the two checks above: at least one sample, and at least
                // one included.
                case DatasetValidationMode.Prediction:
                    break;

            }





        }


        /// <summary>
        /// Updates the history.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateHistory(string message)
        {
            // Timestamps are recorded in UTC.
            if (!_supressHistory)
                _history.Add(Tuple.Create(DateTime.UtcNow, message));
        }



        /// <summary>
        /// Handles changes to the collection and validates if new samples are valid for the dataset.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void listChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    HandleSampleAdded(args);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    HandleSampleRemoved(args);
                    break;
                // A replace is validated as an add first. If the new item is rejected, the
                // exception ends the handler and the removal is not logged.
                case NotifyCollectionChangedAction.Replace:
                    HandleSampleAdded(args);
                    HandleSampleRemoved(args);
                    break;
            }
        }


        /// <summary>
        /// Handles the sample added.
        /// </summary>
        /// <param name="args">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        /// <exception cref="System.ArgumentException">
        /// New sample has an invalid number of variables
        /// or 
        /// New sample is a duplicate
        /// </exception>
        private void HandleSampleAdded(NotifyCollectionChangedEventArgs args)
        {
            bool badSampleAdded = false;
            string report = "Invalid Samples: ";

            //Check samples and build error report
            foreach (ISample newSpl in args.NewItems)
            {
                //sample dimensions wrog -> bad sample
                if (newSpl.Data.Count != XAxisScale.VariableCount)
                {
                    badSampleAdded = true;
                    report += $"{newSpl.Identifier} invalid data length";
                }
                //duplicate sample names -> bad sample
                else if (this.Count(e => e.Identifier.Equals(newSpl.Identifier)) > 1)
                {
                    badSampleAdded = true;
                    report += $"{newSpl.Identifier} duplicate sample";
                }
            }
            if (badSampleAdded == true)
            {
                //undo in case of bad sample
                bool temp = _supressHistory;
                _supressHistory = true;
                // The undo writes to Items directly. This bypasses the collection's change
                // methods, so no second CollectionChanged is raised and the handler does not run
                // again.
                for (int i = 0; i < args.NewItems.Count; i++)
                {
                    if (args.Action == NotifyCollectionChangedAction.Replace)
                        Items[args.NewStartingIndex + i] = (ISample)args.OldItems[i];
                    else
                        Items.RemoveAt(args.NewStartingIndex + i);
                }
                // The earlier flag value is restored rather than cleared.
                _supressHistory = temp;
                //throw error
                throw new ArgumentException(report);
            }
            else
            {
                //write in history
                foreach (ISample sample in args.NewItems)
                {
                    UpdateHistory("Sample added: " + sample.Identifier);
                    // A new sample starts included, with no class and a NaN regression value.
                    // Re-adding an Identifier resets any values left from before.
                    _isIncluded[sample.Identifier] = true;
                    _classAssignementReferenceValue[sample.Identifier] = null;
                    _regressionReferenceValue[sample.Identifier] = double.NaN;
                }
            }


        }



        /// <summary>
        /// Handles the sample removed.
        /// </summary>
        /// <param name="args">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void HandleSampleRemoved(NotifyCollectionChangedEventArgs args)
        {
            // Only the history records a removal. The per-sample dictionaries keep their entries
            // until the same Identifier is added again.
            foreach (Sample removedSpl in args.OldItems)
            {
                UpdateHistory("Sample removed: " + removedSpl.Identifier);
            }
        }

        /// <summary>
        /// Exception to indicate that a dataset can not be used for the respective task due to errors in the data set
        /// </summary>
        /// <seealso cref="System.Exception" />
        public class DatasetValidationException : Exception
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="DatasetValidationException" /> class.
            /// </summary>
            /// <param name="message">The message.</param>
            public DatasetValidationException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// Validation modes for use with DataSet.Validate
        /// </summary>
        public enum DatasetValidationMode
        {
            /// <summary>
            /// Prediction comes first, so it is the default value of this enum.
            /// </summary>
            Prediction,
            BuildClassificationModel,
            BuildRegressionModel
        }
    }
}
