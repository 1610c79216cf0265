/*
 * Builds a ready-to-use Predictor from an XML model template and a training DataSet. The
 * constructor reads the template once, and TrainingSet must be set before CreateModel is called.
 * CreateModel deep-clones the template, stamps it with identity and spectral-range metadata, and
 * replaces each PCA directive block in its sequence with a trained PCA block from
 * Build_PCAPredictBlock. When a directive takes its input from a block other than the sequence
 * input, the blocks before it are first run as a partial model over the training set, and the PCA
 * is trained on their outputs. The finished model is run on the training set before it is
 * returned.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using IxbeRo.DataTypes;
using IxbeRo.Prediction;

namespace IxbeRo.ModelBuilder
{
	public class AutomaticModelBuilder
	{
		// Private Properties/ Variables
		private PredictionModel _modelTemplate;

		private string _author;
		private DataSet _dataSet;

		private const matrixTypeDataFormat numberFormat = matrixTypeDataFormat.@double;

		// Exposed Properties
		public AutomaticModelBuilder(Stream modelTemplateStream, string author)
		{
			// Written as Creator on every model that CreateModel produces.
			_author = author;

			XmlSerializer xmlSer = new XmlSerializer(typeof(PredictionModel));
			// The stream is rewound so the template is read from its start even if the caller has
			// already moved its position; an unreadable stream throws IOException instead.
			if (modelTemplateStream.CanRead)
			{
				modelTemplateStream.Seek(0, SeekOrigin.Begin);
				_modelTemplate = (PredictionModel)xmlSer.Deserialize(modelTemplateStream);
			}
			else
			{
				throw new IOException("cannot read stream" + modelTemplateStream.ToString());
			}
		}

		/// <summary>
		/// Must be assigned before CreateModel. The value is not checked here, so setting null
		/// makes CreateModel throw again.
		/// </summary>
		public DataSet TrainingSet
		{
			get { return _dataSet; }
			set
			{
				_dataSet = value;
			}
		}

		/// <summary>
		/// CreateModel needs both the template and the training set.
		/// </summary>
		private bool IsInitialized
		{
			get
			{
				return _dataSet != null && _modelTemplate != null;
			}
		}

		// Public Methods
		public Predictor CreateModel(string modelName)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Model builder is not properly initialized.");
			}

			// create a copy of _modelTemplate
			PredictionModel processedModel = _modelTemplate.DeepClone();

			#region set Model Properties

			// The input base's axis start, end and step come from the training set's X-axis scale,
			// so the model expects spectra sampled like the training data; the unit is recorded as
			// unknown.
			processedModel.AxisUnit = spectralRangeUnitType.Unknown;

			var inbase = new spectralRangeType();
			inbase.AxisStart = (double)_dataSet.XAxisScale.Min;
			inbase.AxisEnd = (double)_dataSet.XAxisScale.Max;
			inbase.AxisDelta = (double)_dataSet.XAxisScale.Delta;
			processedModel.InBase = inbase;

			processedModel.Name = modelName;
			processedModel.Creator = _author;
			// The format gives year-month-day, 24-hour time and the local UTC offset.
			processedModel.DateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss zzz");

			//create comment containing sample ids:
			string commentString = "auto-generated. ";
			commentString += "trainingset: {";
			foreach (var sample in _dataSet)
			{
				if (_dataSet.IsIncluded(sample))
					commentString += sample.Identifier + (sample != _dataSet.Last() ? ", " : "");
			}
			commentString += "}";

			processedModel.Comment = commentString;

			// A fresh GUID gives each built model its own ModelIdentifier, distinct from the
			// template's.
			processedModel.GUID = Guid.NewGuid().ToString();

			#endregion set Model Properties

			// iterate over model description
			for (int i = 0; i < processedModel.SequenceBlock.Items.Length; i++)
			{
				blockType b = processedModel.SequenceBlock.Items[i];
				// By default a directive trains on the raw training set.
				DataSet usedData = TrainingSet;
				// The type-name test matches every directive block type, but only the PCA
				// directive is replaced further down.
				if (b.GetType().ToString().Contains("ModelBuilderDirective_"))
				{
					//if current PCA-block is not the same one as the one from the template: change sequenceblock End!! (this only works for one pca. If more pcas are present we have to repredict the data!
					if (processedModel.SequenceBlock.Items[i].InputName == processedModel.SequenceBlock.InputName)
					{
						// The directive reads the same input as the whole sequence, so it trains
						// on the raw spectra.
						usedData = TrainingSet;
					}
					else
					{
						// The clone is cut to the i blocks before the directive, so marking a
						// block primary does not touch processedModel. Those blocks may already
						// hold PCA blocks that earlier passes of this loop built.
						PredictionModel partialtemplate = processedModel.DeepClone();
						blockType[] partialSequence = new blockType[i];
						for (int a = 0; a < i; a++)
						{
							partialSequence[a] = partialtemplate.SequenceBlock.Items[a];
						}
						partialtemplate.SequenceBlock.Items = partialSequence;

						//get the one block, that this pca is directly taking input of.
						string pcaInputName = processedModel.SequenceBlock.Items[i].InputName;
						// Exactly one earlier block must output the name the directive reads; zero
						// or several matches throw.
						var possibleFinalBlocks = partialtemplate.SequenceBlock.Items.Where(items => items.OutputName == pcaInputName);
						if (possibleFinalBlocks.Count() != 1)
						{
							throw (new ArgumentException(string.Format("Invalid template. {0} cannot be found as output of a block", pcaInputName)));
						}
						// Marking that block primary makes its output the PrimaryResult of each
						// prediction below.
						possibleFinalBlocks.ElementAt(0).IsPrimary = true;
						Predictor tmp = new Predictor(partialtemplate);
						var predcted = tmp.Predict(TrainingSet);
						// Each prediction result becomes one sample, named by its position ("0",
						// "1", …), on the training X-axis scale. Together these samples form the
						// data the PCA is trained on.
						usedData = new DataSet("temp", "none", TrainingSet.XAxisScale);
						int spectraNum = 0;
						foreach (var predictionResult in predcted)
						{
							int length = predictionResult.PrimaryResult.Value.Length;
							double[] arr = new double[length];
							var tmpValue = predictionResult.PrimaryResult.Value.ToArray();
							for (int val = 0; val < length; val++)
							{
								arr[val] = tmpValue[val];
							}

							usedData.Add(new Sample(spectraNum.ToString(), arr, TrainingSet.XAxisScale));
							spectraNum++;
						}
					}
				}

				// check if it is a model builder directive block
				if (b.GetType() == typeof(ModelBuilderDirective_velvivelPCAPredictBlockType))
				{
					// The directive is replaced in place, so later partial models include the
					// trained block.
					processedModel.SequenceBlock.Items[i] = Build_PCAPredictBlock((ModelBuilderDirective_velvivelPCAPredictBlockType)(object)b, usedData);
				}
			}

			#region create predictor object

			// create predictor object
			Predictor p = new Predictor(processedModel);

			// test the model with the trainingset, check if a PredictionResult or PredictionError is the result
			try
			{
				DataSet testOneSpectra = new DataSet("", "", _dataSet.XAxisScale);
				testOneSpectra.Add(_dataSet[0]);
				// Any exception from predicting the training set with the finished model is
				// wrapped in InvalidDataException, so a template that gives an unrunnable model
				// fails here rather than at later use.
				p.Predict(_dataSet);
			}
			catch (Exception e)
			{
				throw new InvalidDataException("The model built with this ModelTemplate results in a runtime error during prediction.", e);
			}
			#endregion create predictor object

			// The predictor's engine was already created by the test prediction above.
			return p;
		}

		// builds a velvivelPCATransformBlockType based on the trainingsset and the provided template
		private blockType Build_PCAPredictBlock(ModelBuilderDirective_velvivelPCAPredictBlockType templateBlock, DataSet dataset)
		{
			// Validation always checks the full training set, even when dataset holds a partial
			// model's outputs.
			_dataSet.Validate(DataSet.DatasetValidationMode.BuildClassificationModel);

			gcSimcaModelWrapper.EnumPretreatmentType pretreatment;
			gcSimcaStatsWrapper.EnumThresholdType distanceMeasure;
			gcSimcaModelBuilderWrapper.EnumNPCMethod nPCMethod;

			#region enum conversions

			// Each template enum is mapped to the wrapper's enum; any value without a case throws
			// ArgumentException.
			switch (templateBlock.PCABlockPretreatment)
			{
				case PCABlockPretreatmentType.Autoscale:
					pretreatment = gcSimcaModelWrapper.EnumPretreatmentType.PRETREATMENT_AUTOSCALE;
					break;

				case PCABlockPretreatmentType.MeanCenter:
					pretreatment = gcSimcaModelWrapper.EnumPretreatmentType.PRETREATMENT_MEANCENTRE;
					break;

				case PCABlockPretreatmentType.None:
					pretreatment = gcSimcaModelWrapper.EnumPretreatmentType.PRETREATMENT_NONE;
					break;

				default:
					throw new ArgumentException("Invalid Pretreatment Type");
			}
			switch (templateBlock.DistanceMeasure)
			{
				case DistanceMeasureType.Both:
					distanceMeasure = gcSimcaStatsWrapper.EnumThresholdType.CRITERIA_BOTH;
					break;

				case DistanceMeasureType.Combined:
					distanceMeasure = gcSimcaStatsWrapper.EnumThresholdType.CRITERIA_COMBINED;
					break;

				case DistanceMeasureType.Residuals:
					distanceMeasure = gcSimcaStatsWrapper.EnumThresholdType.CRITERIA_Q;
					break;

				case DistanceMeasureType.THotelling:
					distanceMeasure = gcSimcaStatsWrapper.EnumThresholdType.CRITERIA_T2;
					break;

				default:
					throw new ArgumentException("Invalid Distance Type");
			}
			switch (templateBlock.NumberOfLatentVariablesMethod.Method)
			{
				case NLatentVariableMethodName.FixedNumber:
					nPCMethod = gcSimcaModelBuilderWrapper.EnumNPCMethod.NPC_FIXED;
					break;

				case NLatentVariableMethodName.VarianceExplained:
					nPCMethod = gcSimcaModelBuilderWrapper.EnumNPCMethod.NPC_EXPLAINEDVAR;
					break;

				default:
					throw new ArgumentException("Invalid NumberOfLatentVariable Method");
			}
			#endregion enum conversions

			// The model is fitted on dataset, which is either the training set or the partial
			// model's outputs; the template's latent-variable Value is passed along with the
			// chosen method.
			gcSimcaModelWrapper model = gcSimcaModelBuilderWrapper.BuildModel(
						dataset,
						pretreatment,
						distanceMeasure,
						0.5,
						nPCMethod,
						templateBlock.NumberOfLatentVariablesMethod.Value);

			// set returnValue
			var returnValue = new velvivelPCAPredictBlockType();
			// The built block keeps the directive's name, input and output wiring, and
			// primary/secondary flags, so it fits into the same place in the sequence.
			returnValue.BlockName = templateBlock.BlockName;
			returnValue.DistanceMeasure = templateBlock.DistanceMeasure;
			returnValue.InputName = templateBlock.InputName;
			returnValue.OutputName = templateBlock.OutputName;
			returnValue.IsPrimary = templateBlock.IsPrimary;
			returnValue.IsSecondary = templateBlock.IsSecondary;

			returnValue.Model = new PCAModelType();
			returnValue.Model.EigenVal = new matrixType(model.EigenvaluesAll, matrixTypeDataFormat.@double);
			returnValue.Model.Loadings = new matrixType(model.Loadings, matrixTypeDataFormat.@double);
			returnValue.Model.NumberOfPC = model.NPCA;
			returnValue.Model.NumberOfTrainSpectra = model.NSamples;
			returnValue.Model.Scores = new matrixType(model.Stats.Scores, matrixTypeDataFormat.@double);

			// The reference vector is stored for both mean-centering and autoscaling, and the
			// standard deviation only for autoscaling; with no pretreatment, neither is set.
			switch (templateBlock.PCABlockPretreatment)
			{
				case PCABlockPretreatmentType.MeanCenter:
					returnValue.Model.XRef = new matrixType(model.Xref, matrixTypeDataFormat.@double);
					break;

				case PCABlockPretreatmentType.Autoscale:
					returnValue.Model.XRef = new matrixType(model.Xref, matrixTypeDataFormat.@double);
					returnValue.Model.XStd = new matrixType(model.Xstd, matrixTypeDataFormat.@double);
					break;

				default:
					break;
			}
			returnValue.DistanceMeasure = templateBlock.DistanceMeasure;
			returnValue.PCABlockPretreatment = templateBlock.PCABlockPretreatment;

			return returnValue;
		}
	}
}
