/*
 * Holds save options: encryption, auto-save, date-time stamping, a name prefix with a counter,
 * single-file saving and file types. The defaults are set in the constructor. Copy and Equals
 * cover the same seven properties, with FileTypes handled by its own Copy and Equals.
 */
using Newtonsoft.Json;
using Torratra.Common;

namespace Torratra.DataTypes.OperatingProcedures
{
    /// <summary>
    /// All file names minus filter types 
    /// </summary>
    public class MetaData
    {
        public MetaData()
        {
            Encrypt = false;
            AutoSaveOn = false;
            DateTimeStampOn = false;
            Prefix = "DefaultName_";
            PostfixCounter = 0;
            SaveAsSingleFile = false;
            // FileTypes must be created here because Copy writes into this existing instance
            // instead of replacing it.
            FileTypes = new FileTypes();
        }
        public bool Encrypt { get; set; }

        public bool AutoSaveOn { get; set; }


        public bool DateTimeStampOn { get; set; }

        public string Prefix { get; set; }

        public int PostfixCounter { get; set; }

        public bool SaveAsSingleFile { get; set; }

        public FileTypes FileTypes { get; set; }


        /// <summary>
        /// Copy metadata
        /// </summary>
        /// <param name="oldMetaData">old metadata</param>
        public void Copy(MetaData oldMetaData)
        {
            // Requires a non-null source whose FileTypes is set. Booleans, the counter and Prefix
            // pass through CloneObject, while FileTypes is copied into this object's own instance.
            Encrypt = oldMetaData.Encrypt.CloneObject<bool>();
            AutoSaveOn = oldMetaData.AutoSaveOn.CloneObject<bool>();
            DateTimeStampOn = oldMetaData.DateTimeStampOn.CloneObject<bool>();
            Prefix = oldMetaData.Prefix.CloneObject<string>();
            PostfixCounter = oldMetaData.PostfixCounter.CloneObject<int>();
            SaveAsSingleFile = oldMetaData.SaveAsSingleFile.CloneObject<bool>();
            FileTypes.Copy(oldMetaData.FileTypes);

        }

        /// <summary>
        /// Starts true and ANDs each comparison, so any single differing property makes the result
        /// false. Prefix uses string value equality, and null or non-MetaData arguments return
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool retval = false;
            if (obj is MetaData toCheck)
            {
                retval = true;
                retval &= Encrypt == toCheck.Encrypt;
                retval &= AutoSaveOn == toCheck.AutoSaveOn;
                retval &= DateTimeStampOn == toCheck.DateTimeStampOn;
                retval &= Prefix == toCheck.Prefix;
                retval &= PostfixCounter == toCheck.PostfixCounter;
                retval &= SaveAsSingleFile == toCheck.SaveAsSingleFile;
                retval &= FileTypes.Equals(toCheck.FileTypes);
            }
            return retval;
        }
    }
}
