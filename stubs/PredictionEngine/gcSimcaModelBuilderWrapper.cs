// Stands in for gcSimcaModelBuilderWrapper, gcSimcaModelWrapper and gcSimcaStatsWrapper of the C++/CLI assembly
// PredictionEngineWrapper and the native SIMCA model builder behind them, which can't be had here. It builds the
// PCA model of a training set in managed code (MathNet.Numerics).

using System.Linq;
using IxbeRo.DataTypes;
using MathNet.Numerics.LinearAlgebra;

namespace IxbeRo.Prediction
{
	/// <summary>
	/// Builds SIMCA (PCA) class models.
	/// </summary>
	public static class gcSimcaModelBuilderWrapper
	{
		public enum EnumNPCMethod
		{
			NPC_FIXED,
			NPC_EXPLAINEDVAR
		}

		/// <summary>
		/// Builds the PCA model of the included samples: pretreats them, decomposes them by SVD and keeps
		/// <paramref name="nPcOrVarianceValue" /> components (NPC_FIXED) or the fewest components that explain that
		/// fraction of the variance (NPC_EXPLAINEDVAR). The criterion and its limit shape the native builder's
		/// statistics of the training set; nothing that reads the model uses those, so they are taken and left.
		/// </summary>
		public static gcSimcaModelWrapper BuildModel(DataSet data, gcSimcaModelWrapper.EnumPretreatmentType pretreatment,
			gcSimcaStatsWrapper.EnumThresholdType criterion, double limit, EnumNPCMethod nPcMethod, double nPcOrVarianceValue)
		{
			Matrix<double> x = Matrix<double>.Build.DenseOfRows(data.Where(data.IsIncluded).Select(s => s.Data));
			int n = x.RowCount;

			Vector<double> xref = x.ColumnSums() / n;
			Vector<double> xstd = Vector<double>.Build.Dense(x.ColumnCount, j => (x.Column(j) - xref[j]).L2Norm() / System.Math.Sqrt(n - 1));
			if (pretreatment != gcSimcaModelWrapper.EnumPretreatmentType.PRETREATMENT_NONE)
			{
				x = Matrix<double>.Build.DenseOfRowVectors(x.EnumerateRows().Select(row => row - xref));
			}
			if (pretreatment == gcSimcaModelWrapper.EnumPretreatmentType.PRETREATMENT_AUTOSCALE)
			{
				x = Matrix<double>.Build.DenseOfRowVectors(x.EnumerateRows().Select(row => row.PointwiseDivide(xstd)));
			}

			var svd = x.Svd(true);
			double[] eigenvalues = svd.S.Select(s => s * s / (n - 1)).ToArray();
			int nPc = (int)nPcOrVarianceValue;
			if (nPcMethod == EnumNPCMethod.NPC_EXPLAINEDVAR)
			{
				double total = eigenvalues.Sum();
				nPc = 1;
				while (eigenvalues.Take(nPc).Sum() < nPcOrVarianceValue * total)
				{
					nPc++;
				}
			}
			Matrix<double> loadings = svd.VT.SubMatrix(0, nPc, 0, x.ColumnCount).Transpose();

			return new gcSimcaModelWrapper
			{
				EigenvaluesAll = eigenvalues,
				Loadings = loadings.ToArray(),
				NPCA = nPc,
				NSamples = n,
				Stats = new gcSimcaStatsWrapper { Scores = (x * loadings).ToArray() },
				Xref = xref.ToArray(),
				Xstd = xstd.ToArray()
			};
		}
	}

	/// <summary>
	/// A built PCA model.
	/// </summary>
	public class gcSimcaModelWrapper
	{
		public enum EnumPretreatmentType
		{
			PRETREATMENT_AUTOSCALE,
			PRETREATMENT_MEANCENTRE,
			PRETREATMENT_NONE
		}

		/// <summary>
		/// The variance of the scores of every component, largest first.
		/// </summary>
		public double[] EigenvaluesAll { get; set; }

		/// <summary>
		/// Variables by components.
		/// </summary>
		public double[,] Loadings { get; set; }

		public int NPCA { get; set; }

		public int NSamples { get; set; }

		public gcSimcaStatsWrapper Stats { get; set; }

		/// <summary>
		/// The mean spectrum.
		/// </summary>
		public double[] Xref { get; set; }

		/// <summary>
		/// The standard deviation of each variable.
		/// </summary>
		public double[] Xstd { get; set; }
	}

	/// <summary>
	/// The statistics of a built model's training set.
	/// </summary>
	public class gcSimcaStatsWrapper
	{
		public enum EnumThresholdType
		{
			CRITERIA_BOTH,
			CRITERIA_COMBINED,
			CRITERIA_Q,
			CRITERIA_T2
		}

		/// <summary>
		/// Samples by components.
		/// </summary>
		public double[,] Scores { get; set; }
	}
}
