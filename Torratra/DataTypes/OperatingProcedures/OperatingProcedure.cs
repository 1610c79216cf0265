/*
 * Defines a complete operating procedure: identity (Guid and Version), name and description,
 * acquisition settings, save metadata, post-processing, verification and identification settings,
 * mixture libraries, selection criteria, two lists of signatures and compliance timestamps. The
 * constructor builds a default with a new Guid, version 1 and matching created and last-modified
 * times, and leaves the optional parts null. Copy overwrites this instance from another one. It
 * keeps the source's Guid and Version, copies some parts into existing objects and shares others
 * by reference. OpGuidItem pairs a Guid and a name with a list of version numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Torratra.Common;
using Torratra.DataTypes.Signatures;
using System;
using System.Collections.Generic;

namespace Torratra.DataTypes.OperatingProcedures
{
    /// <summary>
    /// OperatingProcedure Section
    /// 
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class OperatingProcedure
    {
        /// <summary>
        /// As the JSON constructor it also supplies the values for properties missing from stored
        /// JSON. For example, JSON without LevelOneSignatures deserializes with an empty list
        /// rather than null.
        /// </summary>
        [JsonConstructor]
        public OperatingProcedure()
        {
            Name = "Default_Op_Name";
            JsonVersion = "2.0";
            Guid = Guid.NewGuid();
            Version = 1;
            AcquisitionMethod = new AcquisitionMethod();
            // MetaData, the obsolete models, SelectionCriteria, Identification, MixtureLibraries
            // and Verification (never assigned here) all start null, so code reading them has to
            // check for null.
            MetaData = null;
            PostProcessing = new PostProcessing();
            PrimaryModel = null;
            SecondaryModel = null;
            Enabled = true;
            SelectionCriteria = null;
            Description = string.Empty;
            Identification = null;
            MixtureLibraries = null;
            LevelOneSignatures = new List<BaseSignature>();
            LevelTwoSignatures = new List<BaseSignature>();

            ComplianceMetaData = new ComplianceMetaData();
            // Created comes from GlobalDateTime's UnixTime, and LastModified is set to the same
            // value, so both are equal on a new instance.
            ComplianceMetaData.Created = new GlobalDateTime(true).UnixTime;
            ComplianceMetaData.LastModified = ComplianceMetaData.Created;
            ComplianceMetaData.Author = new User();
        }

        public ComplianceMetaData ComplianceMetaData { get; set; }

        /// <summary>
        /// Json model object version
        /// </summary>
        public string JsonVersion { get; set; }

        /// <summary>
        /// Unique Identifier.  Used as primary key in database and other unique identification for operations like rename
        /// </summary>
        public Guid Guid { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; }

        public int Version { get; set; }

        public string Description { get; set; }

        public AcquisitionMethod AcquisitionMethod { get; set; }

        public MetaData MetaData { get; set; }

        /* Post Processing == Instrument Tests, QualiTests, (IQ Tests) */
        public PostProcessing PostProcessing { get; set; } 

        [Obsolete]
        public Model PrimaryModel { get; set; } 
 
        public Verification Verification { get; set; }

        [Obsolete]
        public Model SecondaryModel { get; set; }

        public Identification Identification { get; set; }

        public List<GuidVersion> MixtureLibraries { get; set; }

        public SelectionCriteria SelectionCriteria { get; set; }

        public List<BaseSignature> LevelOneSignatures { get; set; }

        public List<BaseSignature> LevelTwoSignatures { get; set; }
        /// <summary>
        /// Copy operatingprocedure
        /// </summary>
        /// <param name="oldOperatingProcedure">old operating procedure</param>
        public void Copy(OperatingProcedure oldOperatingProcedure)
        {
            // Taking the source's Guid and Version means the copy refers to the same procedure
            // identity rather than a new one.
            Guid = oldOperatingProcedure.Guid.CloneObject<Guid>();
            Name = oldOperatingProcedure.Name.CloneObject<string>();
            Version = oldOperatingProcedure.Version.CloneObject<int>();
            Enabled = oldOperatingProcedure.Enabled;
            Description = oldOperatingProcedure.Description.CloneObject<string>();
            // Copies into the existing AcquisitionMethod, so both this one and the source's must
            // be non-null.
            AcquisitionMethod.Copy(oldOperatingProcedure.AcquisitionMethod);

            // When the source has no MetaData, this instance keeps its current value. Otherwise a
            // fresh MetaData receives the copy, so it is not the source's object.
            if (oldOperatingProcedure.MetaData != null)
            {
                MetaData = new MetaData();
                MetaData.Copy(oldOperatingProcedure.MetaData);
            }

            // PostProcessing is copied into the existing instance. A null source value leaves the
            // current one unchanged.
            if (oldOperatingProcedure.PostProcessing != null)
            {
                PostProcessing.Copy(oldOperatingProcedure.PostProcessing);
            }

            // The obsolete models and SelectionCriteria end up referencing the source's objects,
            // so both procedures share them. A null in the source keeps the current value.
            if (oldOperatingProcedure.PrimaryModel != null)
            {
                PrimaryModel = new Model();
                PrimaryModel = oldOperatingProcedure.PrimaryModel;
            }

            if (oldOperatingProcedure.SecondaryModel != null)
            {
                SecondaryModel = new Model();
                SecondaryModel = oldOperatingProcedure.SecondaryModel;
            }

            if (oldOperatingProcedure.SelectionCriteria != null)
            {
                SelectionCriteria = oldOperatingProcedure.SelectionCriteria;
            }

            // Not a deep copy
            Identification = oldOperatingProcedure.Identification;
            Verification = oldOperatingProcedure.Verification;
            MixtureLibraries = oldOperatingProcedure.MixtureLibraries;

            // Only the two timestamps of ComplianceMetaData are taken over, and its Author stays
            // as it was.
            ComplianceMetaData.Created = oldOperatingProcedure.ComplianceMetaData.Created;
            ComplianceMetaData.LastModified = oldOperatingProcedure.ComplianceMetaData.LastModified;
        }

        /// <summary>
        /// For example, Name "Default_Op_Name" with Version 1 gives "Default_Op_Name (V1)".
        /// </summary>
        public override string ToString()
        {
            return $"{Name} (V{Version})";
        }
    }

    /// <summary>
    /// Holds one Guid and name with a list of version numbers. The Guid is fixed at construction,
    /// while Name and the Versions list, which starts empty, can change.
    /// </summary>
    public class OpGuidItem
    {
        public OpGuidItem(Guid guid, string name)
        {
            Guid = guid;
            Name = name;
            Versions = new List<int>();
        }

        public Guid Guid { get; }

        public string Name { get; set; }

        public List<int> Versions { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
