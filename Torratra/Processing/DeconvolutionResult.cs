using System.Collections.Generic;

namespace Torratra.Processing
{
    /// <summary>
    /// What the Raman deconvolution found in a mixture: the library components, their proportions and what is left.
    /// </summary>
    public class DeconvolutionResult
    {
        /// <summary>
        /// Only CompoundNames starts as an empty list; the other lists stay null until set.
        /// </summary>
        public DeconvolutionResult()
        {
            CompoundNames = new List<string>();
        }

        /// <summary>
        /// Gets or sets 0 when the library explains the mixture, 1 when an unknown residual component was needed.
        /// </summary>
        public int ResidualIndex { get; set; }

        public List<int> AlternativesIndeces { get; set; }

        public List<int> ComponentsIndeces { get; set; }

        public List<string> CompoundNames { get; set; }

        public List<float> Concentrations { get; set; }

        public List<float> Residual { get; set; }

        /// <summary>
        /// Gets or sets the number of library spectra that correlate well enough with the mixture to be candidates.
        /// </summary>
        public int ReducedLibrarySize { get; set; }
    }
}
