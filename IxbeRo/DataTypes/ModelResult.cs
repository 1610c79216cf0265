using System;
using System.Collections.Generic;

namespace IxbeRo.DataTypes
{
    /// <summary>
    /// Result data of building a classification model.
    /// </summary>
    public class ModelResult : IModelResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelResult"/> class.
        /// </summary>
        /// <param name="pValue">The p value.</param>
        /// <param name="pass">if set to <c>true</c> [pass].</param>
        /// <param name="outliers">The outliers.</param>
        public ModelResult(float pValue, bool pass, List<ISample> outliers)
        {
            // Arguments are stored as given without checks.
            PValue = pValue;
            Pass = pass;
            // The outlier list is kept by reference, not copied, so later changes to it by the
            // caller show up here, and a null list stays null.
            Outliers = outliers;
            // These start empty rather than null, so they can be read before modeling sets them.
            ErrorMessage = String.Empty;
            JsonModel = String.Empty;
        }

        #region Public Properties

        /// <summary>
        /// Gets the p value of the test set spectra in the model.
        /// </summary>
        /// <remarks>The p value for the class</remarks>
        public float PValue { get; set; }
        /// <summary>
        /// Gets a value indicating whether the dataset was accepted as the class by the model.
        /// </summary>
        public bool Pass { get; set; }
        /// <summary>
        /// Gets the list of samples that are spectral outliers.
        /// </summary>
        public IList<ISample> Outliers { get; set; }
        /// <summary>
        /// Gets the error message of DoModeling.
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Gets the Json representation of the built classification model.
        /// </summary>
        public string JsonModel { get; set; }
        #endregion Public Properties


    }
}
