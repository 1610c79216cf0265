namespace Torratra.DataTypes.OperatingProcedures
{
    /// <summary>
    /// The file types an operating procedure saves its samples as. No code reads a file type yet, so it holds none.
    /// </summary>
    public class FileTypes
    {
        public void Copy(FileTypes oldFileTypes)
        {
        }

        /// <summary>
        /// Holding no data, any two FileTypes are equal; GetHashCode returns 0 to agree with that.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is FileTypes;
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
}
