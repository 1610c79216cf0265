namespace IxbeRo.DataTypes
{
    /// <summary>
    /// Axis scale  defines allowed axis values for datasets/ samples.
    /// </summary>
    public interface IAxisScale
    {
        /// <summary>
        /// Gets the minimum value of the axis.
        /// </summary>
        decimal Min { get; }
        /// <summary>
        /// Gets the maximum value of the axis.
        /// </summary>
        decimal Max { get; }
        /// <summary>
        /// Gets the step size of the axis.
        /// </summary>
        decimal Delta { get; }

        /// <summary>
        /// Gets the number of variables given by the axis scale.
        /// </summary>
        int VariableCount { get; }
    }
}
