namespace Torratra.DataTypes
{
    /// <summary>
    /// The turning direction of a raster stepper.
    /// </summary>
    public enum AngularDirection
    {
        /// <summary>
        /// AsString shows this as "In" and ClockWise as "Out".
        /// </summary>
        CounterClockWise = 0,
        ClockWise = 1
    }
}
