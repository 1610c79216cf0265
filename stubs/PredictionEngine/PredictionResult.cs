// Stands in for the result types of the C++/CLI assembly PredictionEngineWrapper (the managed face of the native
// Gandalf engine's IxbeRo::Result), which can't be had here. See gcPredictionEngineWrapper.cs.

namespace IxbeRo.Prediction
{
	/// <summary>
	/// What the prediction engine gives for one sample.
	/// </summary>
	public class PredictionResult
	{
		public PredictionResult(Result primaryResult)
		{
			PrimaryResult = primaryResult;
		}

		/// <summary>
		/// The output of the model's last primary block; null when no block is primary.
		/// </summary>
		public Result PrimaryResult { get; }
	}

	/// <summary>
	/// The output of one block for one sample.
	/// </summary>
	public class Result
	{
		public Result(double[] value)
		{
			Value = value;
		}

		/// <summary>
		/// A spectrum for the spectral blocks; { y } for a regression vector; { p-value, T², Q } for a PCA block.
		/// </summary>
		public double[] Value { get; }
	}
}
