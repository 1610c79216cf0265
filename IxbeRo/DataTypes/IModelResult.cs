using System.Collections.Generic;

namespace IxbeRo.DataTypes
{
    /// <summary>
    /// Interface for result data of building a classification model.
    /// </summary>
    public interface IModelResult
    {
        /// <summary>
        /// Gets the p value.
        /// </summary>
        float PValue { get; set; }

        /// <summary>
        /// Gets a value indicating whether the dataset was accepted as the class by the model.
        /// </summary>
        bool Pass { get; set; }

        /// <summary>
        /// Gets the outliers.
        /// </summary>
        IList<ISample> Outliers { get; set; }

        /// <summary>
        /// Gets the error message of DoModeling.
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// Gets a Json string of the built classification model.
        /// </summary>
        string JsonModel { get; set; }
    }
}
