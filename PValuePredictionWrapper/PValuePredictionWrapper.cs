namespace PValuePredictionWrapper
{
	using IxbeRo.DataTypes;
	using IxbeRo.ModelBuilder;
	using IxbeRo.Prediction;
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// P value wrapper
	/// </summary>
	public class PValuePredictionWrapper
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PValuePredictionWrapper"/> class.
		/// </summary>
		public PValuePredictionWrapper()
		{
		}

		/// <summary>
		/// Runs the model
		/// </summary>
		/// <param name="dataSet">the data to build the model with</param>
		/// <param name="modelTemplatePath">the model template path</param>
		/// <param name="author">the author</param>
		public ModelResult RunPValueModel(DataSet dataSet, string modelTemplatePath, string author)
		{
			ModelResult result = new ModelResult(0.0f, false, new List<ISample>());
			try
			{
				// FileMode.Open throws if the template file is missing; the catch below turns this
				// into a failed result.
				using (FileStream fileStream = new FileStream(modelTemplatePath, FileMode.Open))
				{
					AutomaticModelBuilder automaticModelBuilder = new AutomaticModelBuilder(fileStream, author);
					automaticModelBuilder.TrainingSet = dataSet;
					Predictor predictor = automaticModelBuilder.CreateModel(dataSet.Name);
					result.JsonModel = predictor.SerializeJsonToString();
					// Pass becomes true only after the model is built and serialized, so any
					// earlier exception leaves the result failed.
					result.Pass = true;
					fileStream.Close();
				}
			}
			catch (Exception e)
			{
				result.Pass = false;
				// Only the message is kept, not the stack trace.
				result.ErrorMessage = string.Format("Exception: {0}", e.Message);
			}

			return result;
		}
	}
}
