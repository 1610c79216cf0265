/*
 * A BaseModel carrying a similarity threshold, how many results to show and a region of interest.
 * ModelType is set to Pearson by the parameterless constructor, which every other constructor runs
 * first.
 */
using Newtonsoft.Json;
using Torratra.Common;

namespace Torratra.DataTypes.OperatingProcedures
{
    public class Pearson : BaseModel
    {
        /// <summary>
        /// The defaults are threshold 0.85, three results, region 400 to 2300 and name "Pearson".
        /// Both other constructors chain here first, so ModelType is set on every path, and their
        /// arguments then overwrite these defaults.
        /// </summary>
        public Pearson()
        {
            Threshold = 0.85; // Similarity correlation threshold
            ResultsToDisplay = 3; // NumberOfHitsToShow;
            RegionOfInterest = new Region(400, 2300);  // Peak Correlation region of interest
            Name = "Pearson";
            ModelType = ModelType.Pearson;
        }

        public Pearson(string name) : this()
        {
            Name = name;
        }

        public Pearson(string name, double threshold, int resultsToDisplay, Region regionOfInterest) : this()
        {
            Threshold = threshold;
            ResultsToDisplay = resultsToDisplay;
            RegionOfInterest = regionOfInterest;
            Name = name;
        }

        public double Threshold { get; set; }

        public int ResultsToDisplay { get; set; }

        public Region RegionOfInterest { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Copy Pearson
        /// </summary>
        /// <param name="oldPearson">Old Pearson</param>
        public void Copy(Pearson oldPearson)
        {
            Threshold = oldPearson.Threshold.CloneObject<double>();
            ResultsToDisplay = oldPearson.ResultsToDisplay.CloneObject<int>();
            // A null region in the source keeps this instance's current region instead of clearing
            // it.
            if (oldPearson.RegionOfInterest != null)
            {
                RegionOfInterest = oldPearson.RegionOfInterest.CloneObject<Region>();
            }
            Name = oldPearson.Name.CloneObject<string>();
        }
    }
}
