// Stands in for gcPredictionEngineWrapper of the C++/CLI assembly PredictionEngineWrapper and the native Gandalf
// prediction engine behind it, which can't be had here. It reads the model XML with 009's PredictionModel types and
// runs the model's blocks on each sample in managed code (MathNet.Numerics).

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using IxbeRo.DataTypes;
using MathNet.Numerics;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;

namespace IxbeRo.Prediction
{
	/// <summary>
	/// Runs a prediction model on spectra.
	/// </summary>
	public class gcPredictionEngineWrapper
	{
		private readonly PredictionModel _model;

		/// <summary>
		/// Reads the model description from the start of the stream.
		/// </summary>
		public gcPredictionEngineWrapper(Stream xmlModelDescription)
		{
			xmlModelDescription.Seek(0, SeekOrigin.Begin);
			_model = (PredictionModel)new XmlSerializer(typeof(PredictionModel)).Deserialize(xmlModelDescription);
		}

		/// <summary>
		/// Runs the blocks of the model's sequence in order on each sample; a block reads the output named by its
		/// InputName (the sequence's InputName is the sample) and writes its OutputName.
		/// </summary>
		public PredictionResult[] Predict(DataSet data)
		{
			blockType[] blocks = _model.SequenceBlock.Items;
			blockType primary = blocks.LastOrDefault(b => b.IsPrimary);

			return data.Select(sample =>
			{
				var outputs = new Dictionary<string, double[]> { [_model.SequenceBlock.InputName] = sample.Data.ToArray() };
				foreach (blockType block in blocks)
				{
					outputs[block.OutputName] = Run(block, outputs[block.InputName]);
				}
				return new PredictionResult(primary == null ? null : new Result(outputs[primary.OutputName]));
			}).ToArray();
		}

		private static double[] Run(blockType block, double[] x)
		{
			switch (block)
			{
				case velvivelConvolutionBlockType convolution:
					return Convolve(x, Values(convolution.FilterCoefficients));

				case velvivelDetrendBlockType detrend:
					// subtract the least-squares polynomial of order DetrendMethod
					double[] index = Enumerable.Range(0, x.Length).Select(i => (double)i).ToArray();
					double[] trend = Fit.Polynomial(index, x, detrend.DetrendMethod);
					return x.Select((v, i) => v - Polynomial.Evaluate(i, trend)).ToArray();

				case velvivelBaselineBlockType baseline:
					double offset = baseline.BaselineMethod == BaselineType.Mean ? x.Average() : x.Max();
					return x.Select(v => v - offset).ToArray();

				case velvivelNormalizationBlockType normalization:
					double scale = normalization.NormalizationMethod == NormalizationType.Mean ? x.Average() : x.Max();
					return x.Select(v => v / scale).ToArray();

				case velvivelRegressionVectorPredictBlockType regression:
					return new[] { Values(regression.RegressionVector).Zip(x, (b, v) => b * v).Sum() };

				case velvivelPCAPredictBlockType pca:
					return PcaPredict(pca, x);

				default:
					throw new NotSupportedException("The prediction engine cannot run a " + block.GetType().Name);
			}
		}

		/// <summary>
		/// Convolution with the filter centred on each point; the ends repeat the first and last points.
		/// </summary>
		private static double[] Convolve(double[] x, double[] filter)
		{
			int half = filter.Length / 2;
			return x.Select((_, i) => filter.Select((c, j) => c * x[Math.Min(Math.Max(i + half - j, 0), x.Length - 1)]).Sum()).ToArray();
		}

		/// <summary>
		/// Pretreats the spectrum with the model's XRef/XStd, projects it on the loadings and gives
		/// { p-value, Hotelling T², Q residual }. T² is tested as a new observation against F(k, n-k); Q against
		/// the residual eigenvalues as g·χ²(h) (Box); Both takes the smaller p-value, Combined joins the two
		/// (Fisher, χ² with 4 degrees of freedom).
		/// </summary>
		private static double[] PcaPredict(velvivelPCAPredictBlockType block, double[] x)
		{
			PCAModelType model = block.Model;
			Vector<double> xc = Vector<double>.Build.DenseOfArray(x);
			if (block.PCABlockPretreatment != PCABlockPretreatmentType.None)
			{
				xc -= Vector<double>.Build.DenseOfArray(Values(model.XRef));
			}
			if (block.PCABlockPretreatment == PCABlockPretreatmentType.Autoscale)
			{
				xc = xc.PointwiseDivide(Vector<double>.Build.DenseOfArray(Values(model.XStd)));
			}

			Matrix<double> loadings = ToMatrix(model.Loadings);
			double[] eigenvalues = Values(model.EigenVal);
			int k = model.NumberOfPC;
			int n = model.NumberOfTrainSpectra;

			Vector<double> scores = loadings.TransposeThisAndMultiply(xc);
			double t2 = scores.Select((t, a) => t * t / eigenvalues[a]).Sum();
			Vector<double> residual = xc - loadings * scores;
			double q = residual.DotProduct(residual);

			double theta1 = eigenvalues.Skip(k).Sum();
			double theta2 = eigenvalues.Skip(k).Sum(l => l * l);
			double pT2 = 1 - FisherSnedecor.CDF(k, n - k, t2 * n * (n - k) / (k * (n * n - 1.0)));
			double pQ = 1 - ChiSquared.CDF(theta1 * theta1 / theta2, q * theta1 / theta2);

			double p;
			switch (block.DistanceMeasure)
			{
				case DistanceMeasureType.THotelling:
					p = pT2;
					break;
				case DistanceMeasureType.Residuals:
					p = pQ;
					break;
				case DistanceMeasureType.Both:
					p = Math.Min(pT2, pQ);
					break;
				default:
					p = 1 - ChiSquared.CDF(4, -2 * (Math.Log(pT2) + Math.Log(pQ)));
					break;
			}
			return new[] { p, t2, q };
		}

		private static double[] Values(matrixType matrix)
		{
			byte[] bytes = Convert.FromBase64String(matrix.Value);
			var values = new double[bytes.Length / sizeof(double)];
			Buffer.BlockCopy(bytes, 0, values, 0, bytes.Length);
			return values;
		}

		private static Matrix<double> ToMatrix(matrixType matrix)
		{
			return matrix.ColumnMajor
				? Matrix<double>.Build.DenseOfColumnMajor(matrix.NoOfRow, matrix.NoOfColumn, Values(matrix))
				: Matrix<double>.Build.DenseOfRowMajor(matrix.NoOfRow, matrix.NoOfColumn, Values(matrix));
		}
	}
}
