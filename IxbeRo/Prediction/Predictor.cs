/*
 * Wraps a PredictionModel description and runs predictions through a gcPredictionEngineWrapper. A
 * predictor is created from an XML or JSON stream, or internally from an in-memory model. Only the
 * XML path creates the engine at once; otherwise Predict serializes the model to XML on first use
 * and builds the engine from that. The model can be written back out as XML or JSON. JSON output
 * wraps the model in a root PredictionModel property and uses MPFJsonSerializerSettings.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using IxbeRo.DataTypes;
using Newtonsoft.Json;

namespace IxbeRo.Prediction
{
	public class Predictor
	{
		public string ModelIdentifier
		{
			get { return _model.GUID; }
		}

		public string ModelTargetSubstance
		{
			get { return _model.TargetSubstance; }
		}

		public string ModelName
		{
			get { return _model.Name; }
		}

		public modelGroupType ModelType
		{
			get { return _model.ModelGroup; }
		}

		protected PredictionModel _model;
		protected gcPredictionEngineWrapper _cppWrapper;
		protected DeserialisationDataFormat _serialisationDataFormat;

		/// <summary>
		/// Supported Serialisation Formats
		/// </summary>
		public enum DeserialisationDataFormat
		{
			XML,
			JSON
		}

		/// <summary>
		/// Create a Predictor Object from a serialised stream (e.g. a file )
		/// </summary>
		public Predictor(Stream modelDescriptionSerialStream, DeserialisationDataFormat dataFormat)
		{
			_serialisationDataFormat = dataFormat;
			switch (_serialisationDataFormat)
			{
				case DeserialisationDataFormat.XML:
					XmlSerializer xmlSer = new XmlSerializer(typeof(PredictionModel));
					// The stream is rewound before it is read, then handed to the engine as well.
					modelDescriptionSerialStream.Seek(0, SeekOrigin.Begin);
					_model = (PredictionModel)xmlSer.Deserialize(modelDescriptionSerialStream);
					_cppWrapper = new gcPredictionEngineWrapper(modelDescriptionSerialStream);
					break;
				case DeserialisationDataFormat.JSON:
					StreamReader reader = new StreamReader(modelDescriptionSerialStream);
					// The anonymous object only supplies the {PredictionModel: …} root shape the
					// JSON is read into. No engine is made here; Predict builds it later.
					var anonymousClass = new { PredictionModel = new PredictionModel() };

					var jsonDeserialized = JsonConvert.DeserializeAnonymousType(reader.ReadToEnd(), anonymousClass, new JsonSerialization.MPFJsonSerializerSettings());

					_model = jsonDeserialized.PredictionModel;

					break;
				default:
					throw new NotImplementedException("serialisation Format not supported: " + _serialisationDataFormat.ToString());
			}
		}

		internal Predictor(PredictionModel modelDescription)
		{
			_model = modelDescription;
		}

		public void SerializeXML(Stream modelSerialStream)
		{
			// Writing requires an empty stream; any existing content makes this throw.
			if (modelSerialStream.Length != 0)
			{
				throw new IOException("Stream is not empty. Cannot write data");
			}

			XmlSerializer xmlSer = new XmlSerializer(typeof(PredictionModel));
			// Writes UTF-8 without a byte-order mark.
			StreamWriter fs = new StreamWriter(modelSerialStream, new System.Text.UTF8Encoding(false));
			xmlSer.Serialize(fs, _model);
		}

		public void SerializeJSON(Stream modelSerialStream)
		{
			if (modelSerialStream.Length != 0)
			{
				throw new IOException("Stream is not empty. Cannot write data");
			}
			// Disposing the writer flushes the JSON and also closes modelSerialStream.
			using (StreamWriter fs = new StreamWriter(modelSerialStream))
			{
				var root = new { PredictionModel = _model };

				fs.Write(JsonConvert.SerializeObject(root, new JsonSerialization.MPFJsonSerializerSettings()));
			}
		}

		public string SerializeJsonToString(Stream modelSerialStream)
		{
			if (modelSerialStream.Length != 0)
			{
				throw new IOException("Stream is not empty. Cannot write data");
			}

			// The writer is flushed but left undisposed, so the stream stays open to be rewound
			// and the JSON read back.
			StreamWriter fs = new StreamWriter(modelSerialStream);

			var root = new { PredictionModel = _model };

			fs.Write(JsonConvert.SerializeObject(root, new JsonSerialization.MPFJsonSerializerSettings()));
			fs.Flush();

			modelSerialStream.Seek(0, SeekOrigin.Begin);
			return new StreamReader(modelSerialStream).ReadToEnd();
		}

		public string SerializeJsonToString()
		{
			var root = new { PredictionModel = _model }; //anonymous encapsulation is needed, since root "PredictionModel" is an implicit encapsulation, so there is no way to signal adding the root element implicitly

			return JsonConvert.SerializeObject(root, new JsonSerialization.MPFJsonSerializerSettings());
		}

		public PredictionResult[] Predict(DataSet data)
		{
			if (_cppWrapper == null)
			{
				// The model is serialized into a fresh MemoryStream that the engine reads. The
				// engine is then reused, so later changes to _model do not reach it.
				MemoryStream ms = new MemoryStream();
				SerializeXML(ms);
				ms.Flush();
				_cppWrapper = new gcPredictionEngineWrapper(ms);
			}

			// The data must pass prediction validation before it reaches the engine.
			data.Validate(DataSet.DatasetValidationMode.Prediction);
			return _cppWrapper.Predict(data);
		}
	}
}
