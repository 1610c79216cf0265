/*
 * Defines the JSON layout of a prediction model as nested objects: the model holds an input axis
 * range and a sequence block, which holds a convolution block and a PCA prediction block with its
 * model data. Each class sets every property to a default in its constructor, so a freshly built
 * model is complete and one read from JSON keeps a default wherever a member is missing.
 */
using System;
using Newtonsoft.Json;


using Torratra.Common;

namespace Torratra.Processing
{
	#region JsonFileLayout
	/// <summary>
	/// With OptOut, Json.NET writes and reads every public property unless it is marked to be
	/// ignored.
	/// </summary>
	[JsonObject(MemberSerialization=MemberSerialization.OptOut)]
	public class PredictionModel{
		/// <summary>
		/// Json.NET calls this parameterless constructor when reading, so these defaults are set
		/// first and only the members present in the JSON replace them.
		/// </summary>
		[JsonConstructor]
		public PredictionModel()
		{
			this.TargetSubstance = String.Empty;
			this.AxisUnit = "Unknown";
			// A new Guid and timestamp are made on every construction, reading included, and stay
			// only when the JSON has no value for them.
			this.Guid = System.Guid.NewGuid().ToString();
			this.DateTime = (new GlobalDateTime(true)).ToString();
			this.Creator = String.Empty;
			this.Name = "Default_Test_Model";
			this.Comment = String.Empty;
			this.ModelGroup = "Verification";
			this.InBase = new InBase();
			this.SequenceBlock = new SequenceBlock();
		}
		public String TargetSubstance{get;set;}
		public String AxisUnit{get;set;}
		public String Guid{get;set;}
		public String Comment{get;set;}
		public String DateTime{get;set;}
		public String Creator{get;set;}
		public String Name{get;set;}
		public String ModelGroup{get;set;}
		public InBase InBase{get;set;}
		public SequenceBlock SequenceBlock{get;set;}
	}

	[JsonObject(MemberSerialization=MemberSerialization.OptOut)]
	public class InBase{
		[JsonConstructor]
		public InBase()
		{
			// By default the axis runs from AxisStart 400 to AxisEnd 2300 in steps of AxisDelta 1.
			this.AxisDelta = 1;
			this.AxisEnd = 2300;
			this.AxisStart = 400;
		}
		public int AxisDelta{get;set;}
		public int AxisEnd{get;set;}
		public int AxisStart{get;set;}
		
	}
	[JsonObject(MemberSerialization=MemberSerialization.OptOut)]
	public class SequenceBlock{
		[JsonConstructor]
		public SequenceBlock()
		{
			this.IsPrimary = true;
			this.OutputName = "mainOut";
			this.InputName = "mainIn";
			this.BlockName = "mainBlock";
			this.ConvolutionBlock = new ConvolutionBlock();
			this.PcaPredictBlock = new PcaPredictBlock();
		}
		public bool IsPrimary{get;set;}
		public string OutputName{get;set;}
		public string InputName{get;set;}
		public string BlockName{get;set;}
		public ConvolutionBlock ConvolutionBlock{get;set;}
		public PcaPredictBlock PcaPredictBlock{get;set;}
	}

	[JsonObject(MemberSerialization=MemberSerialization.OptOut)]
	public class ConvolutionBlock{
		[JsonConstructor]
		public ConvolutionBlock()
		{
			// The default names form a chain: this block reads "mainIn", the same input the
			// sequence block names, and writes "blubb", which PcaPredictBlock names as its input.
			this.OutputName = "blubb";
			this.InputName = "mainIn";
			this.FilterCoefficients = new FilterCoefficients();
		}
		public string OutputName{get;set;}
		public string InputName{get;set;}
		public FilterCoefficients FilterCoefficients{get; set;}
	}
	[JsonObject(MemberSerialization=MemberSerialization.OptOut)]
	public class PcaPredictBlock{
		[JsonConstructor]
		public PcaPredictBlock()
		{
			this.IsPrimary = true;
			this.OutputName = "out1";
			this.InputName = "blubb";
			this.BlockName = "PCA Model";
			this.PcaBlockPretreatment = "MeanCenter";
			this.Threshold = 0.0d;
			this.DistanceMeasure = "Combined";
			this.IsSecondary = true;
			this.Model = new Model();
		}
		public bool IsPrimary{get;set;}
		public string OutputName{get;set;}
		public string InputName{get;set;}
		public string BlockName{get;set;}
		public string PcaBlockPretreatment{get;set;}
		public double Threshold{get;set;}
		public string DistanceMeasure{get;set;}
		public bool IsSecondary { get; set;}
		public Model Model { get; set;}
	}
	[JsonObject(MemberSerialization=MemberSerialization.OptOut)]
	public class FilterCoefficients{
		[JsonConstructor]
		public FilterCoefficients()
		{
			// Value is a Base64 string when IsBase64Encoded is true, holding values of the type
			// named in DataFormat, and NoOfColumn 5 times NoOfRow 1 gives five values.
			this.IsBase64Encoded = true;
			this.ColumnMajor = true;
			this.NoOfColumn = 5;
			this.NoOfRow = 1;
			this.DataFormat = "double";
			this.Value = "kyRJkiRJ0j+TJEmSJEnCv5MkSZIkSdK/kyRJkiRJwr+TJEmSJEnSPw==";
		}
		public bool IsBase64Encoded{get;set;}
		public bool ColumnMajor{get;set;}
		public int NoOfColumn{get;set;}
		public int NoOfRow{get;set;}
		public string DataFormat{get;set;}
		public string Value{get; set;}
	}
	
	[JsonObject(MemberSerialization=MemberSerialization.OptOut)]
	public class Model{
		[JsonConstructor]
		public Model()
		{
			// The defaults describe two principal components built from 48 training spectra, with
			// all four matrices starting as empty ModelBase objects.
			this.NumberOfPc = 2;
			this.NumberOfTrainSpectra = 48;
			this.XRef = new ModelBase();
			this.Loadings = new ModelBase();
			this.Scores = new ModelBase();
			this.EigenVal = new ModelBase();
		}
		public int NumberOfPc { get; set; }
		public int NumberOfTrainSpectra{get;set;}
		public ModelBase XRef{get;set;}
		public ModelBase Loadings { get; set; }
		public ModelBase Scores { get; set; }
		public ModelBase EigenVal { get; set; }
	}
	#endregion
}
