/*
 * Holds a material's hazard data as an NFPA diamond; the copy constructor builds a new diamond
 * when the source has one.
 */
using Newtonsoft.Json;

namespace Torratra.DataTypes.Library
{
	[JsonObject]
	public class HazMatData
	{
		[JsonConstructor]
		public HazMatData()
		{
			this.Nfpa = new NfpaDiamond();
		}

		public HazMatData(HazMatData hazMat) : this()
		{
			if (hazMat.Nfpa != null)
			{
				Nfpa = new NfpaDiamond(hazMat.Nfpa);
			}
		}

		#region Public Properties

		public NfpaDiamond Nfpa { get; set; }

		#endregion
	}
}
