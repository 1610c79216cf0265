/*
 * Defines a training record base whose properties are all virtual, and a DbTraining subclass that
 * adds signature lists and routes Json and ModelJson through a DbTrainingData object. That data
 * object links back to its parent. The DbTraining constructor creates the data object and sets its
 * back-reference, so Json and ModelJson work right away. Setting Data to null makes them throw.
 * Equality compares identity and content fields only.
 */
using System;
using System.Collections.Generic;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.Compliance.ORM.VirtualObjects
{
    public class DbBaseTraining
    {
        public DbBaseTraining() { }

        public virtual Guid TrainingId { get; set; }

        public virtual Guid EventId { get; set; }

        public virtual string Name { get; set; }

        public virtual int Version { get; set; }

        public virtual long Created { get; set; }

        public virtual long Modified { get; set; }

        public virtual string ResultTable { get; set; }

        public virtual string Json { get; set; }

        public virtual string ModelJson { get; set; }

        public virtual DbTrainingData Data { get; set; }

    }

    public class DbTraining : DbBaseTraining
    {
        public DbTraining()
        {
            TrainingId = default(Guid);
            EventId = Guid.Empty;
            Name = string.Empty;

            Data = new DbTrainingData();

            LevelOneSignatures = new List<DbTrainingLevelOneSignature>();
            LevelTwoSignatures = new List<DbTrainingLevelTwoSignature>();

            ResultTable = "Default";

            Data = new DbTrainingData();
            // Copies the Guid at construction time, so later changes to TrainingId do not update
            // Data.TrainingId.
            Data.TrainingId = TrainingId;
            Data.Json = string.Empty;
            Data.ModelJson = string.Empty;
            Data.Parent = this;
        }

        /// <summary>
        /// Reads and writes go to Data, so this type never uses the base class storage for Json.
        /// </summary>
        public override string Json
        {
            get { return Data.Json; }
            set { Data.Json = value; }
        }

        public override string ModelJson
        {
            get { return Data.ModelJson; }
            set { Data.ModelJson = value; }
        }

        public virtual IList<DbTrainingLevelOneSignature> LevelOneSignatures { get; set; }

        public virtual IList<DbTrainingLevelTwoSignature> LevelTwoSignatures { get; set; }


        public override bool Equals(object obj)
        {
            bool equals = false;

            DbTraining trainining = obj as DbTraining;
            if (trainining != null)
            {
                // Modified, ModelJson, ResultTable and the signature lists are ignored. A null
                // Name or Json on this instance throws, and any argument that is not a DbTraining,
                // including null, gives false.
                if (TrainingId.Equals(trainining.TrainingId) &&
                    EventId.Equals(trainining.EventId) &&
                    Name.Equals(trainining.Name) &&
                    Version == trainining.Version &&
                    Created == trainining.Created &&
                    Json.Equals(trainining.Json))
                {
                    equals = true;
                }
            }


            return equals;
        }
    }

    public class DbTrainingData
    {
        public DbTrainingData()
        {
            Json = string.Empty;
            ModelJson = string.Empty;
        }

        public virtual Guid TrainingId { get; set; }

        public virtual string Json { get; set; }

        public virtual string ModelJson { get; set; }

        /// <summary>
        /// Only DbTraining's constructor sets this, so a data object created on its own has a null
        /// Parent.
        /// </summary>
        public virtual DbTraining Parent { get; set; }

    }
}
