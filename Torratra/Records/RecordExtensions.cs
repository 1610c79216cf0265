namespace Torratra.Records
{
    /// <summary>
    /// The file extensions of the records and spectra that <see cref="RecordHandler" /> reads and writes.
    /// </summary>
    public static class RecordExtensions
    {
        /// <summary>
        /// A spectrum list as JSON, as the instrument keeps its records.
        /// </summary>
        public const string Rmn = ".rmn";

        /// <summary>
        /// A Galactic SPC spectrum.
        /// </summary>
        public const string Spc = ".spc";

        /// <summary>
        /// Wavenumber and intensity columns, tab separated.
        /// </summary>
        public const string Txt = ".txt";

        /// <summary>
        /// Wavenumber and intensity columns, comma separated.
        /// </summary>
        public const string Csv = ".csv";

        /// <summary>
        /// A wavenumber column and one named intensity column per spectrum, tab separated.
        /// </summary>
        public const string Lib = ".lib";

        /// <summary>
        /// The instrument's library binary.
        /// </summary>
        public const string Lrm = ".lrm";

        /// <summary>
        /// A plain JSON record, and a command script. RecordHandler compares these constants with
        /// lower-cased extensions, so each must stay lower case with its dot. Export writes and
        /// Import reads this kind only outside compliance mode.
        /// </summary>
        public const string Json = ".json";

        /// <summary>
        /// A protected sample.
        /// </summary>
        public const string Srmp = ".srmp";

        /// <summary>
        /// A protected library.
        /// </summary>
        public const string Lrmp = ".lrmp";

        /// <summary>
        /// A protected training set.
        /// </summary>
        public const string Trmp = ".trmp";

        /// <summary>
        /// A protected operating procedure.
        /// </summary>
        public const string Ormp = ".ormp";
    }
}
