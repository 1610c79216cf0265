using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace IxbeRo.Prediction.JsonSerialization
{
	/// <summary>
	/// default settings for (de-)serializing a ixbero files
	/// </summary>
	public class MPFJsonSerializerSettings : JsonSerializerSettings
	{
		public MPFJsonSerializerSettings() : base()
		{
			//make it more human-readable
			Formatting = Formatting.Indented;
			//make it culture independent (F.e. Australian JSON files should be able to be opened in Germany). We hope that no localized number to text is used in Model description. I.e. we assume English numbers.
			Culture = System.Globalization.CultureInfo.InvariantCulture;

			//handle null values as if they did not exists (default, except order and binary) this is handy since potentially all optional properties are explicitly stated as "null" (avoids crashes and does not overwrite to null if ObjectCreationHandling is on)
			NullValueHandling = NullValueHandling.Ignore;
			//needs to be "Auto" if we use base classes/inheritance and want to deserialize the object auto
			TypeNameHandling = TypeNameHandling.Auto;
			//type names in the file may only refer to model description types
			SerializationBinder = new MPFJsonSerializationBinder();
			//error on missing data (We decided on this behaviour)
			MissingMemberHandling = MissingMemberHandling.Error;
			//always create new objects on deserialization instead of merging into existing ones
			ObjectCreationHandling= ObjectCreationHandling.Replace;
			//serialize enumerations as strings instead of ints (e.g. "InverseCentimeter" instead of "0")
			Converters.Add(new StringEnumConverter() { CamelCaseText = false });
			//put the blockProperties into the block
			ContractResolver = new MPFJsonContractResolver();
		}
		private class MPFJsonSerializationBinder : DefaultSerializationBinder
		{
			/// <summary>
			/// Only type names from the file reach here (TypeNameHandling.Auto), and any type that
			/// fails IsModelType aborts the whole deserialization.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = base.BindToType(assemblyName, typeName);
				if (!IsModelType(type))
				{
					throw new JsonSerializationException("Type is not allowed in a model description: " + type.FullName);
				}
				return type;
			}

			private static bool IsModelType(Type type)
			{
				// Arrays are judged by their element type, so double[][] recurses down to double.
				if (type.IsArray)
					return IsModelType(type.GetElementType());
				// A generic type needs every argument to pass as well, e.g. List<double> passes
				// but List<object> fails, because object is not primitive.
				if (type.IsGenericType)
					return type.GetGenericArguments().All(IsModelType)
						&& (type.Assembly == typeof(PredictionModel).Assembly
							|| type.GetGenericTypeDefinition() == typeof(Nullable<>)
							|| type.Namespace == "System.Collections.Generic");
				return type.IsPrimitive || type == typeof(string) || type == typeof(decimal)
					|| type.Assembly == typeof(PredictionModel).Assembly;
			}
		}
		private class MPFJsonContractResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				// The real SequenceBlock is never written and is renamed, so that
				// SequenceWithItemsAsProperties can take the JSON name "SequenceBlock" without two
				// members sharing one name.
				if (property.DeclaringType == typeof(PredictionModel) && member.Name == "SequenceBlock")
				{
					property.ShouldSerialize = a => { return false; };
					property.PropertyName = "SequenceBlock_";
				}
				if (property.DeclaringType == typeof(PredictionModel) && member.Name == "SequenceWithItemsAsProperties")
				{
					// Always written, and on reading the "SequenceBlock" key fills this member.
					property.ShouldSerialize = a => { return true; };
					property.PropertyName = "SequenceBlock";
				}
				return property;
			}
		}
	}
}
