/*
 * Keeps one working operating procedure in CurrentOp and lets an editor read, replace or reset its
 * sections: post-processing, metadata, selection criteria, acquisition method and two model slots.
 * Some setters copy values into the section object already there, while others replace the section
 * outright. Clear and Reset methods swap in fresh objects. The Get…State methods check the
 * sections for a status display. Saving and archiving go through the RecordManager singleton, and
 * signing, signature queries and sync go through the ComplianceController singleton. Set _newOp
 * before calling SaveCurrentOp so the save knows whether to check for a duplicate.
 */
using Torratra.Common;
using SlxdiEnumsAndConstants;
using Torratra.Compliance;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Records;
using Torratra.DataTypes.VirtualObjects;
using Torratra.Records;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Controllers
{
    public class OpManager
    {
        public SignaturesController SignaturesController { get; set; }

        public OpManager(SignaturesController signaturesController)
        {
            SignaturesController = signaturesController;
            CurrentOp = new OperatingProcedure();
        }

        /// <summary>
        /// The procedure every method in this class works on. The constructor creates one, and
        /// ResetOp or direct assignment can replace it at any time.
        /// </summary>
        public OperatingProcedure CurrentOp;
        /// <summary>
        /// Read only by SaveCurrentOp. When true, the save is refused if a procedure with the same
        /// Guid already exists.
        /// </summary>
        public bool _newOp;

        /// <summary>
        /// Source name passed to SystemLogger.Exception when loading subtraction data fails.
        /// </summary>
        string Logger = "OperatingProcedures.ComplianceModel";

        public void ResetOp()
        {
            CurrentOp = new OperatingProcedure();
        }

        public void ResetOp(OperatingProcedure op)
        {
            CurrentOp = op;
        }

        public PostProcessing GetPostProcessing()
        {
            return CurrentOp.PostProcessing;
        }

        /// <summary>
        /// Copies the given values into the PostProcessing object already held, rather than
        /// replacing it, so that section must exist before this is called.
        /// </summary>
        public void SetPostProcessing(PostProcessing postProcessing)
        {
            CurrentOp.PostProcessing.Copy(postProcessing);
        }

        public MetaData GetMetaData()
        {
            // Creates and stores an empty MetaData on first access, so callers never receive null.
            return CurrentOp.MetaData ?? (CurrentOp.MetaData = new MetaData());
        }

        public void SetMetaData(MetaData metaData)
        {
            // Ensures Copy has a target object when the metadata section is still missing.
            if (CurrentOp.MetaData == null)
            {
                CurrentOp.MetaData = new MetaData();
            }
            CurrentOp.MetaData.Copy(metaData);
        }

        public SelectionCriteria GetSelectionCriteria()
        {
            return CurrentOp.SelectionCriteria;
        }

        public void SetSelectionCriteria(SelectionCriteria selectionCriteria)
        {
            // Replaces the section with the caller's object, unlike the Copy-based setters.
            CurrentOp.SelectionCriteria = selectionCriteria;
        }

        public AcquisitionMethod GetAcquisitionMethod()
        {
            return CurrentOp.AcquisitionMethod;
        }

        public void SetAcquisitionMethod(AcquisitionMethod acquisitionMethod)
        {
            // Like SetPostProcessing, this copies into the existing AcquisitionMethod, which must
            // already exist.
            CurrentOp.AcquisitionMethod.Copy(acquisitionMethod);
        }

        public bool WithdrawAllSignatures(string userName, OpAdapter op, string reason, string comment)
        {
            // Identifies the procedure by its Guid and the adapter's Version, and returns the
            // compliance controller's result unchanged.
            return ComplianceController.Singleton().OpController.WithdrawAllSignatures(op.Op.Guid, op.Version, userName,
                reason, comment);
        }

        /// <summary>
        /// Returns an empty string on success, or a short message when nothing was selected, the
        /// file type is wrong or the data is empty. An exception is logged and the method returns
        /// whatever message was set before it occurred.
        /// </summary>
        public string LoadSpectralSubtractionData()
        {
            string results = string.Empty;

            try
            {
                RecordHandler recordHandler = new RecordHandler();
                List<string> filenames = recordHandler.OpenFileDialog(false);

                if (filenames.Any())
                {
                    // Only the first selected file is used. The extension must equal
                    // RecordExtensions.Rmn exactly, as an ordinal string comparison.
                    if (Path.GetExtension(filenames[0]) == RecordExtensions.Rmn)
                    {
                        recordHandler.LoadRmnFile(filenames[0]);

                        // Needs at least one loaded record whose Intensities list is non-empty.
                        // The first record supplies the data.
                        if (recordHandler.LoadedRmn.Any() && recordHandler.LoadedRmn[0].Intensities.Any())
                        {
                            // Creates the section if it is missing so the subtraction data has
                            // somewhere to go.
                            if (CurrentOp.PostProcessing == null)
                            {
                                CurrentOp.PostProcessing = new PostProcessing();
                            }

                            // The intensities and the record name are stored together, so the
                            // display name always matches the data.
                            CurrentOp.PostProcessing.CustomSubtraction = recordHandler.LoadedRmn[0].Intensities;
                            CurrentOp.PostProcessing.CustomSubtractionName = recordHandler.LoadedRmn[0].Name;
                        }
                        else
                        {
                            results = "Data Invalid";
                        }
                    }
                    else
                    {
                        results = "Invalid File Type (.rmn files ONLY)";
                    }
                }
                else
                {
                    results = "No Files Selected";
                }

            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "LoadSpectralSubtractionData", ex);
            }

            return results;
        }

        public void ClearAcquisitionMethod()
        {
            CurrentOp.AcquisitionMethod = new AcquisitionMethod();
        }

        public void ClearPostProcessing()
        {
            CurrentOp.PostProcessing = new PostProcessing();
        }

        /// <summary>
        /// A default StateAndMessage means the check passed. Only a null section or a null
        /// CurrentOp gives Failed.
        /// </summary>
        public StateAndMessage GetAcquisitionMethodState()
        {
            if (CurrentOp?.AcquisitionMethod == null)
            {
                return new StateAndMessage(GenericState.Failed, "Acquisition Null");
            }

            return new StateAndMessage();
        }

        public StateAndMessage GetPostProcessingState()
        {
            if (CurrentOp?.PostProcessing == null)
            {
                return new StateAndMessage(GenericState.Failed, "Post Processing Null");
            }

            return new StateAndMessage();
        }

        public StateAndMessage GetModelsState()
        {
            var state = new StateAndMessage();

            // Warns only when both slots are empty, so one model is enough. A null CurrentOp makes
            // both tests null, which also gives the warning.
            if (CurrentOp?.PrimaryModel == null && CurrentOp?.SecondaryModel == null)
            {
                state.State = GenericState.Warning;
                state.Message = "No Models Have Been Added";
            }

            return state;
        }

        public StateAndMessage GetMetaDataState()
        {
            if (CurrentOp?.MetaData == null)
            {
                return new StateAndMessage(GenericState.Failed, "Meta Data Null");
            }

            return new StateAndMessage();
        }

        /// <summary>
        /// No check is made here. The default state is always returned.
        /// </summary>
        public StateAndMessage GetSelectionCriteraState()
        {
            return new StateAndMessage();
        }

        /// <summary>
        /// Slot 1 is the primary model and slot 2 is the secondary. Any other index leaves the
        /// procedure unchanged, as in GetModel (which returns null) and EditModel.
        /// </summary>
        public void RemoveModel(int i)
        {
            switch (i)
            {
                case 1:
                    CurrentOp.PrimaryModel = null;
                    break;
                case 2:
                    CurrentOp.SecondaryModel = null;
                    break;
            }
        }

        public Model GetModel(int i)
        {
            Model model = null;
            switch (i)
            {
                case 1:
                    model = CurrentOp.PrimaryModel;
                    break;
                case 2:
                    model = CurrentOp.SecondaryModel;
                    break;
            }

            return model;
        }

        public void EditModel(Model model, int i)
        {
            switch (i)
            {
                case 1:
                    CurrentOp.PrimaryModel = model;
                    break;
                case 2:
                    CurrentOp.SecondaryModel = model;
                    break;
            }
        }

        public ObservableCollection<OpAdapter> LoadOperatingProcedures()
        {
            ObservableCollection<OpAdapter> result = null;

            var records = RecordManager.Singleton().OperatingProceduresLoadAll();

            // If the record manager returns null, this method returns null rather than an empty
            // collection.
            if (records != null)
            {
                result = new ObservableCollection<OpAdapter>(records);
            }
            return result;
        }

        /// <summary>
        /// For example, with _newOp true and the Guid already stored, Successful becomes false, the
        /// save is skipped and the message is "Invalid Name". With _newOp false, the method saves
        /// straight away and reports "Save Failure" if that save fails.
        /// </summary>
        public RetVal SaveCurrentOp()
        {
            var result = new RetVal(true);

            if (_newOp)
            {
                result.Successful = !RecordManager.Singleton().OperatingProcedureExists(CurrentOp.Guid);
            }

            if (result.Successful)
            {
                result.Successful = RecordManager.Singleton().OperatingProcedureSave(CurrentOp);
                if (!result.Successful)
                {
                    result.Message = "Save Failure";
                }
            }
            else
            {
                result.Message = "Invalid Name";
            }

            return result;
        }

        public bool ArchiveOperatingProcedure(Guid guid, int version)
        {
            return RecordManager.Singleton().ArchiveOperatingProcedure(guid, version);
        }

        public bool SetSignatureConfiguration(SignatureConfiguration signatureConfiguration)
        {
            return ComplianceController.Singleton().SystemConfigurationController.SetSignatureConfiguration(signatureConfiguration);
        }

        public bool SignOperatingProcedure(Guid opGuid, int opVersion, int signingLevel, string reason, string comment, Guid userGuid)
        {
            // Resolves the user and the stored procedure version (the last argument is false),
            // then passes both to the compliance OpController to sign at the given level.
            DbUser user = ComplianceController.Singleton().UsersController.GetUser(userGuid);
            OpAdapter op = ComplianceController.Singleton().OpController.Load(opGuid, opVersion, false);
            return ComplianceController.Singleton().OpController.SignOperatingProcedure(op, signingLevel, reason, comment, user);
        }

        public List<DbBaseSignature> GetSignatures(Guid opGuid, int version)
        {
            // The null-conditional operators make this return null if the singleton or its
            // OpController is null.
            return ComplianceController.Singleton()?.OpController?.GetAllSignatures(opGuid, version);
        }

        public void SetOpToSync(OperatingProcedure op, bool sync)
        {
            // Passes the sync flag to the compliance OpController.
            ComplianceController.Singleton().OpController.SetOperatingProcedureToSync(sync);
        }
    }
}
