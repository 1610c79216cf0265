/*
 * Models a library of samples and converts it to a byte layout and back. BuildInstrument writes
 * two four-byte fields, then the Id, a Sha1Key hash of the payload and the payload's length. The
 * payload follows: header JSON, then each sample's JSON and raw float intensities, optionally
 * XOR-masked. The byte-array constructor and ReadLibraryGuid walk that layout with a running
 * offset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Torratra.Common;
using Torratra.DataTypes.Signatures;

namespace Torratra.DataTypes.Library
{
	[JsonObject]
	public class Library
	{
		/// <summary>
		/// Every string in the layout is UTF-8, and the writer and the reader must agree on this.
		/// </summary>
		private readonly System.Text.Encoding _encoding = System.Text.Encoding.UTF8;

		/// <summary>
		/// Used by JSON deserialization; gives each property a non-null default and a fresh Id, and
		/// sets LastModified equal to Created.
		/// </summary>
		[JsonConstructor]
		public Library()
		{
			this.Id = System.Guid.NewGuid();
			this.JsonVersion = new Version(1, 0, 0);
			this.Version = 1;
			this.Name = string.Empty;
			this.Copyright = string.Empty;
			this.Filter = string.Empty;
			this.Description = string.Empty;
			this.Process = 0;
			this.Samples = new List<LibrarySample>();
			this.TrainingSetModel = string.Empty;
			this.TrainingSetSampleName = string.Empty;

			this.LevelOneSignatures = new List<BaseSignature>();
			this.LevelTwoSignatures = new List<BaseSignature>();

			this.ComplianceMetaData = new ComplianceMetaData();
			this.ComplianceMetaData.Created = new GlobalDateTime(true).UnixTime;
			this.ComplianceMetaData.LastModified = this.ComplianceMetaData.Created;
			this.ComplianceMetaData.Author = new User();
		}

		/// <summary>
		/// Keeps the same Id. The signature lists are new lists that hold the same signature
		/// objects, and the Author is shared. Each sample goes through the LibrarySample copy
		/// constructor, and JsonVersion stays at 1.0.0 from this().
		/// </summary>
		public Library(Library library) : this()
		{
			Id = library.Id;
			Name = library.Name;
			Version = library.Version;
			TrainingSetModel = library.TrainingSetModel;
			TrainingSetSampleName = library.TrainingSetSampleName;
			LevelOneSignatures = new List<BaseSignature>(library.LevelOneSignatures);
			LevelTwoSignatures = new List<BaseSignature>(library.LevelTwoSignatures);
			ComplianceMetaData.Created = library.ComplianceMetaData.Created;
			ComplianceMetaData.LastModified = library.ComplianceMetaData.LastModified;
			ComplianceMetaData.Author = library.ComplianceMetaData.Author;
			Description = string.Copy(library.Description);
			Copyright = string.Copy(library.Copyright);
			Filter = string.Copy(library.Filter);
			Process = library.Process;
			library.Samples.ForEach(n => Samples.Add(new LibrarySample(n)));
		}

		/// <summary>
		/// Reads the fields in the order BuildInstrument writes them, so any change to the writer
		/// needs the same change here.
		/// </summary>
		public Library(byte[] lrmBytes) : this()
		{
			int collectionLength;
			int lrmLocation = 0;
			const int sectionAIdLength = 37;
			const int sectionBTypeLength = 5;

			collectionLength = BitConverter.ToInt32(lrmBytes, lrmLocation);
			lrmLocation += 4;

			// Skips the data-type field, so the Id string starts at offset 8.
			lrmLocation += sizeof(int);

			var guid = new Guid(_encoding.GetString(lrmBytes.Skip(lrmLocation).TakeWhile(b => b != '\0').ToArray()));

			// 37 covers a 36-character Guid string and its zero terminator.
			lrmLocation += sectionAIdLength;

			var formatLocation = _encoding.GetString(lrmBytes.Skip(lrmLocation).TakeWhile(b => b != '\0').ToArray());

			// Skips the hash and its zero; Count() counts characters, which matches the byte count
			// only while each character is one UTF-8 byte.
			lrmLocation += formatLocation.Count() + 1;

			BitConverter.ToUInt32(lrmBytes, lrmLocation);
			// These five bytes are the four-byte payload length and the zero written after it.
			lrmLocation += sectionBTypeLength;

			var formatHeader = _encoding.GetString(lrmBytes.Skip(lrmLocation).TakeWhile(b => b != '\0').ToArray());

			var lrmSample = JsonTools.Deserialize<LibraryHeader>(formatHeader);
			lrmLocation += _encoding.GetByteCount(formatHeader) + 1;
			Id = lrmSample.Id;
			Name = lrmSample.Name;
			Version = lrmSample.Version;
			ComplianceMetaData.Created = lrmSample.Created;
			ComplianceMetaData.LastModified = lrmSample.Modified;
			Description = lrmSample.Description;
			Process = lrmSample.Process;

			for (int i = 0; i < lrmSample.Count; i++)
			{
				// Catches a header Count larger than the data, for example 5 when only three
				// samples follow.
				if (lrmLocation >= lrmBytes.Length)
				{
					throw new InvalidDataException("Sample count exceeds the library data.");
				}

				var obj = JsonTools.Deserialize<LibrarySampleDevice>(_encoding.GetString(lrmBytes.Skip(lrmLocation).TakeWhile(b => b != '\0').ToArray()));
				lrmLocation += lrmBytes.Skip(lrmLocation).TakeWhile(b => b != '\0').Count() + 1;

				// IntensitiesCount must fit in the remaining bytes: with 10 bytes left, at most 10
				// / 4 = 2 floats pass, and Math.Max keeps the limit from going negative.
				if (obj == null || obj.IntensitiesCount < 0 ||
					obj.IntensitiesCount > Math.Max(0, lrmBytes.Length - lrmLocation) / sizeof(float))
				{
					throw new InvalidDataException("Sample intensities count exceeds the library data.");
				}

				var intensities = new List<float>();
				for (int j = 0; j < obj.IntensitiesCount; j++)
				{
					var f = BitConverter.ToSingle(lrmBytes, lrmLocation);
					lrmLocation += sizeof(float);
					intensities.Add(f);
				}

				var sample = new LibrarySample(obj, intensities, i);
				Samples.Add(sample);
			}
		}

		/// <summary>
		/// Skips the two four-byte fields (8 bytes, stepped as sizeof(Int64)) and parses the
		/// zero-terminated Guid string after them.
		/// </summary>
		public Guid ReadLibraryGuid(byte[] lrmBytes)
		{
			int lrmLocation = 0;
			BitConverter.ToInt32(lrmBytes, lrmLocation);
			lrmLocation += sizeof(Int64);
			var retVal = new Guid(_encoding.GetString(lrmBytes.Skip(lrmLocation).TakeWhile(b => b != '\0').ToArray()));
			const int sectionAIdLength = 37;
			lrmLocation += sectionAIdLength;

			return retVal;
		}
		
		/// <summary>
		/// Gets or Sets the compliance meta data for this library.
		/// </summary>
		public ComplianceMetaData ComplianceMetaData { get; set; }

		/// <summary>
		/// Library Attributes Group 
		/// </summary>
		public System.Guid Id { get; set; }
		public System.Version JsonVersion { get; private set; } 
		public int Version { get; set; }
		public string Name { get; set; }
		public string Copyright { get; set; }
		public string Filter { get; set; }
		[JsonIgnore]
		public DateTimeOffset CreatedDate { get { return new GlobalDateTime(ComplianceMetaData.Created).ToDateTime(); } }
		[JsonIgnore]
		public DateTimeOffset ModifiedDate { get { return new GlobalDateTime(ComplianceMetaData.LastModified).ToDateTime(); } }

		/// <summary>
		/// Method Attributes
		/// </summary>
		public string Description { get; set; }
		public int Process { get; set; }

		/// <summary>
		/// Sample Collection.
		/// </summary>
		public List<LibrarySample> Samples { get; set; }

		/// <summary>
		/// Training Set Data
		/// </summary>
		public string TrainingSetModel { get; set; }
		public string TrainingSetSampleName { get; set; }

		/// <summary>
		/// Library Level Signatures
		/// </summary>
		public List<BaseSignature> LevelOneSignatures { get; set; }
		public List<BaseSignature> LevelTwoSignatures { get; set; }

		public byte[] BuildInstrument()
		{
			return BuildInstrument(null);
		}

		/// <summary>
		/// The payload is built first because the outer header needs its hash and length; a
		/// non-null mask XORs the payload and sets data type 2.
		/// </summary>
		public byte[] BuildInstrument(byte[] mask)
		{
			byte[] retVal = null;
			using (var sectionC = new MemoryStream())
			{
				var sliceC = new LibraryHeader(this);
				var encoded = _encoding.GetBytes(JsonTools.Serialize(sliceC));
				sectionC.Write(encoded, 0, encoded.Length);
				sectionC.WriteByte((byte)0);

				Samples.ForEach(n => AddDataToInstrument(sectionC, n));

				sectionC.Seek(0L, SeekOrigin.Begin);
				var sectionCBuffer = mask == null ? sectionC.ToArray() : ApplyMask(mask, sectionC.ToArray());

				using(var retStream = new MemoryStream())
				{
					encoded = BitConverter.GetBytes(1u);
					retStream.Write(encoded, 0, encoded.Length);
					encoded = BitConverter.GetBytes((uint)(mask == null ? 1 : 2)); // data type, 1 is normal, 2 is masked
					retStream.Write(encoded, 0, encoded.Length);
					encoded = _encoding.GetBytes(Id.ToString());
					retStream.Write(encoded, 0, encoded.Length);
					retStream.WriteByte((byte)0);
					// The hash covers the payload after masking, which are the bytes actually
					// written.
					var hash = Sha1Key.GetHash(sectionCBuffer);
					encoded = _encoding.GetBytes(hash);
					retStream.Write(encoded, 0, encoded.Length);
					retStream.WriteByte((byte)0);

					encoded = BitConverter.GetBytes((uint)sectionCBuffer.Length);
					retStream.Write(encoded, 0, encoded.Length);
					retStream.WriteByte((byte)0);
					retStream.Write(sectionCBuffer, 0, sectionCBuffer.Length);

					retVal = retStream.ToArray();
				}
			}

			return retVal;
		}

		/// <summary>
		/// Only the LibrarySampleDevice part of the sample is serialized. The floats follow as raw
		/// bytes in machine byte order, and the reader uses IntensitiesCount to know how many to
		/// take.
		/// </summary>
		private void AddDataToInstrument(MemoryStream stream, LibrarySample sample)
		{
			var sliceB = new LibrarySampleDevice((LibrarySampleDevice)sample);
			var encoded = _encoding.GetBytes(JsonTools.Serialize(sliceB));
			stream.Write(encoded, 0, encoded.Length);
			stream.WriteByte((byte)0);

			var floatArray = sample.Intensities.ToArray();
			var size = Buffer.ByteLength(floatArray);
			var byteArray = new byte[size];
			Buffer.BlockCopy(floatArray, 0, byteArray, 0, size);
			stream.Write(byteArray, 0, size);
		}

		/// <summary>
		/// XORs the data with the mask repeated end to end, so with a 3-byte mask, byte 4 uses
		/// mask[1]. Applying the same mask twice restores the data, and an empty mask makes i % r
		/// divide by zero.
		/// </summary>
		private static byte[] ApplyMask(byte[] mask, byte[] data)
		{
			var retVal = new byte[data.Length];
			int r = mask.Length;
			for (int i = 0; i < data.Length; i++)
			{
				retVal[i] = (byte)(data[i] ^ mask[i % r]);
			}
			return retVal;
		}
	}
}
