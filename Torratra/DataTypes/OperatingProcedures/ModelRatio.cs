/*
 * Defines a Ratio-type model that holds a list of peak ratios and is named "Ratio" unless another
 * name is given.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using Torratra.Common;

namespace Torratra.DataTypes.OperatingProcedures
{
	public class RatioMethod : BaseModel
	{
		public RatioMethod()
		{
			Name = "Ratio";
			PeakRatios = new List<PeakRatio>();
			ModelType = ModelType.Ratio;
		}

		/// <summary>
		/// Stores the caller's list itself, so later changes to that list show here; Copy instead
		/// clones the name and the list.
		/// </summary>
		public RatioMethod(List<PeakRatio> peakRatios) : this()
		{
			PeakRatios = peakRatios;
		}

		public RatioMethod(string name, List<PeakRatio> peakRatios) : this()
		{
			Name = name;
			PeakRatios = peakRatios;
		}

		public List<PeakRatio> PeakRatios { get; set; }

		public void Copy(RatioMethod oldRatioMethod)
		{
			Name = DeepClone.CloneObject(oldRatioMethod.Name);
			PeakRatios = DeepClone.CloneObject(oldRatioMethod.PeakRatios);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
