using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Torratra.Common;
using Torratra.DataTypes.Sample;
using Torratra.Processing;

namespace Torratra.Processing.PValuePredictionModel
{
    /// <summary>
    /// Create templated plsr models from spectra
    /// </summary>
    public class PValueModelController
    {
        private const string _logger = "Torratra.Processing.PValuePredictionModel";
        /// <summary>
        /// Static field: every constructor call replaces it, so all instances share the wrapper
        /// created most recently.
        /// </summary>
        private static PValuePredictionWrapper.PValuePredictionWrapper pValuePredictionWrapper;

        public PValueModelController()
        {
            pValuePredictionWrapper = new PValuePredictionWrapper.PValuePredictionWrapper();

            AxisScale = new IxbeRo.DataTypes.AxisScale(400, 2300, 1);

            ModelTemplatePath = Path.Combine(DataLocations.Load().ModelTemplates, "AAA_Demo_ModelTemplate.xml");

            // The folder must exist before the FileStream below opens, because FileMode.Create
            // makes the file but not missing directories.
            Directory.CreateDirectory(DataLocations.Load().ModelTemplates);

            //Copy template to model templates directory
            var _assembly = Assembly.GetExecutingAssembly();
            // The resource name depends on the assembly name. If no resource matches, the stream
            // is null and CopyTo throws, failing construction. FileMode.Create overwrites the
            // template on every construction.
            using (var inputStream = _assembly.GetManifestResourceStream($"Torratra.{_assembly.GetName().Name}.PValuePredictionModel.AAA_Demo_ModelTemplate.xml"))
            using (var outputFileStream = new FileStream(ModelTemplatePath, FileMode.Create, FileAccess.ReadWrite))
            {
                inputStream.CopyTo(outputFileStream);
            }  
        }

        /// <summary>
        /// A dataset containing the samples for training
        /// </summary>
        public IxbeRo.DataTypes.DataSet dataSet { get; set; }

        /// <summary>
        /// The path including filename to the blank template
        /// </summary>
        public string ModelTemplatePath { get; set; }

        /// <summary>
        /// Spectral characteristics
        /// </summary>
        public IxbeRo.DataTypes.AxisScale AxisScale { get; set; }

        /// <summary>
        /// Generates a p-value model based on a collection of spectra
        /// </summary>
        /// <param name="trainingSetName">training set name or type of people used to train model</param>
        /// <param name="author">author of the model</param>
        /// <param name="spectra">spectra for this model</param>
        /// <returns></returns>
        public IxbeRo.DataTypes.ModelResult GeneratePValueModel(string trainingSetName, string author, List<Sample> spectra)
        {
            // Starts as a failed, empty result, so the caller still gets a non-null result if
            // anything below throws.
            var pValueResult = new IxbeRo.DataTypes.ModelResult(0, false, new List<IxbeRo.DataTypes.ISample>());
            try
            {
                // Every spectrum is normalized and stamped with the shared AxisScale. SampleId
                // becomes the string Identifier.
                List<IxbeRo.DataTypes.ISample> samples = spectra.Select(x => new IxbeRo.DataTypes.Sample(x.Name, (IList<double>)SpectralMath.Normalize(x.Intensities), AxisScale) { Identifier = x.SampleId.ToString()}).Cast<IxbeRo.DataTypes.ISample>().ToList();


                //Create dataset that is used to create templated model
                //string name, string author, AxisScale axisScale, IList<ISample> samples, string identifier
                dataSet = new IxbeRo.DataTypes.DataSet(trainingSetName, author, AxisScale, samples, trainingSetName);
                pValueResult = pValuePredictionWrapper.RunPValueModel(dataSet, ModelTemplatePath, author);
                
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown. Callers must check Pass and ErrorMessage.
                pValueResult.ErrorMessage = e.Message;
                pValueResult.Pass = false;
                SystemLogger.Exception(_logger, "Error generating p-value model", e);
                
            }
            return pValueResult;
        }
    } 
}
