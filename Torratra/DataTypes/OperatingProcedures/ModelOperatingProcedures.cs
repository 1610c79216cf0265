/*
 * Holds two groups of operating-procedure settings: sample selection criteria and post-processing
 * options. Each group has a Copy that fills the instance from another one and an Equals that
 * compares values.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Torratra.Common;

namespace Torratra.DataTypes.OperatingProcedures
{
	public class SelectionCriteria
	{
		public SelectionCriteria()
		{
			this.Code = string.Empty;
			this.SelectionBarcode = null;
			this.PinCode = -1;
			this.BatchId = 0;
			this.LotId = 0;
		}

		public string Code { get; set; }
		public Barcode SelectionBarcode { get; set; }
		public int PinCode { get; set; }
		public int BatchId { get; set; }
		public int LotId { get; set; }

		/// <summary>
		/// Copies only the text and numeric fields; SelectionBarcode is left as it is.
		/// </summary>
		public void Copy(SelectionCriteria oldSelectionCriteria)
		{
			this.Code = string.Copy(oldSelectionCriteria.Code);
			this.PinCode = oldSelectionCriteria.PinCode;
			this.BatchId = oldSelectionCriteria.BatchId;
			this.LotId = oldSelectionCriteria.LotId;
		}

		/// <summary>
		/// True only for another SelectionCriteria with the same Code characters and the same
		/// numbers; SelectionBarcode is not compared, and null or another type gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			bool retVal = false;
			SelectionCriteria actobj = obj as SelectionCriteria;
			if (actobj != null)
			{
				retVal = true;

				retVal &= this.Code.SequenceEqual(actobj.Code);
				retVal &= this.PinCode == actobj.PinCode;
				retVal &= this.BatchId == actobj.BatchId;
				retVal &= this.LotId == actobj.LotId;
			}

			return retVal;
		}
	}

	public class PostProcessing
	{
		public PostProcessing()
		{
			this.Smooth = false;
			this.Baseline = true;
			this.CustomSubtractionName = string.Empty;
			this.CustomSubtraction = new List<float>();
		}

		public bool Smooth { get; set; }
		public bool Baseline { get; set; }
		public List<float> CustomSubtraction { get; set; }
		public string CustomSubtractionName { get; set; }

		/// <summary>
		/// Each value, including the CustomSubtraction list, goes through DeepClone.CloneObject
		/// instead of being assigned directly.
		/// </summary>
		public void Copy(PostProcessing oldPostProcessing)
		{
			this.Smooth = DeepClone.CloneObject(oldPostProcessing.Smooth);
			this.Baseline = DeepClone.CloneObject(oldPostProcessing.Baseline);
			this.CustomSubtraction = DeepClone.CloneObject(oldPostProcessing.CustomSubtraction);
			this.CustomSubtractionName = DeepClone.CloneObject(oldPostProcessing.CustomSubtractionName);
		}

		/// <summary>
		/// CustomSubtraction must match element by element in the same order, so {1,2} and {2,1}
		/// differ; null or another type gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			bool retVal = false;
			PostProcessing actobj = obj as PostProcessing;
			if (actobj != null)
			{
				retVal = true;

				retVal &= this.Smooth == actobj.Smooth;
				retVal &= this.Baseline == actobj.Baseline;
				retVal &= this.CustomSubtraction.SequenceEqual(actobj.CustomSubtraction);
				retVal &= this.CustomSubtractionName == actobj.CustomSubtractionName;
			}

			return retVal;
		}
	}
}
