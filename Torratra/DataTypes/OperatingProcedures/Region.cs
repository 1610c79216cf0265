/*
 * Holds a start and end pair in single precision; the double constructor narrows both values, and
 * JSON deserialization uses the float constructor.
 */
using System;

namespace Torratra.DataTypes.OperatingProcedures
{
	[Serializable]
	public class Region
	{
		[Newtonsoft.Json.JsonConstructor]
		public Region(Single start, Single end)
		{
			this.Start = start;
			this.End = end;
		}

		public Region(Double start, Double end)
		{
			this.Start = (Single)start;
			this.End = (Single)end;
		}

		public Single Start { get; set; }
		public Single End { get; set; }
	}
}
