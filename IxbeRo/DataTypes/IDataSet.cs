using System;

namespace IxbeRo.DataTypes
{
    /// <summary>
    /// Interface for dataset encapsulating a the collection of measurements and their characteristics.
    /// </summary>
    /// <seealso cref="System.Collections.ObjectModel.ObservableCollection{ISample}" />
    public interface IDataSet
    {
        #region Properties

        /// <summary>
        /// Gets the name of the dataset.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the author of the dataset.
        /// </summary>
        string Author { get; }


        /// <summary>
        /// Gets the description of the dataset.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the history as a formatted text.
        /// </summary>
        string HistoryToString { get; }


        /// <summary>
        /// Gets the x axis scale.
        /// </summary>
        IAxisScale XAxisScale { get; }

        /// <summary>
        /// Gets the unique identification number of the dataset.
        /// </summary>
        Guid DatasetGUID { get; }

        #endregion Properties
    }
}
