/*
 * One chart point with a hidden, empty marker.
 */
namespace Torratra.DataTypes
{
    public class DataSource
    {
        public float XValue { get; set; }
        public float YValue { get; set; }
        public bool MarkerVisibility { get; set; }
        public string MarkerString { get; set; }

        /// <summary>
        /// The argument order is swapped relative to the axes: new DataSource(5f, 1000f) gives
        /// XValue 1000 and YValue 5.
        /// </summary>
        public DataSource(float intensity, float wavenumbers)
        {
            XValue = wavenumbers;
            YValue = intensity;
            MarkerVisibility = false;
            MarkerString = string.Empty;
        }
    }
}
