/*
 * Checks whether a named user may apply an electronic signature to an operation, sample, library
 * or training set, and supplies the configured signature reasons. Each per-object validator turns
 * the user name into a key with Sha1Key.GuidFromString. It loads the user and the target object
 * through the shared ComplianceController, then calls ValidateUserForSigning for the common
 * credential and group checks. A level-two request that passes is then refused if the same user
 * already holds a level-one signature on that object. Each refusal is recorded through the
 * EventController and explained in RetVal.Message.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Resources;
using Torratra.DataTypes;
using Torratra.DataTypes.VirtualObjects.Signatures;

#endregion

namespace Controllers
{
    public class SignaturesController
    {
        /// <summary>
        /// Gives access to the users, events, configuration and per-object controllers; every
        /// lookup here goes through it except the withdrawal check.
        /// </summary>
        private ComplianceController _complianceController;

        /// <summary>
        /// Source name passed to SystemLogger so that logged exceptions are tagged with this class.
        /// </summary>
        private string Logger = "Controllers.SignaturesController";
        public SignaturesController(ComplianceController complianceController)
        {
            _complianceController = complianceController;
        }

        public List<string> GetSignatureReasons()
        {
            var returnValues = new List<string>();
            // Any exception is logged and yields the empty list, including the one raised when no
            // signature configuration is stored and Reasons is read from null. With no valid
            // connection the empty list is returned untouched, while a stored configuration whose
            // Reasons is null returns null.
            try
            {
                if (_complianceController.HasValidConnection)
                {
                    returnValues = _complianceController.SystemConfigurationController.GetSignatureConfiguration().Reasons;
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(Logger, "GetSignatureReasons", e);
            }
            return returnValues;
        }

        /// <summary>
        /// Common credential and permission check shared by the per-object validators. retVal
        /// starts unsuccessful, so without a valid connection it returns failure with no message
        /// and no event.
        /// </summary>
        private RetVal ValidateUserForSigning(DbUser user, string passwordHash, int signingLevel, string objectName, string UserName)
        {
            var retVal = new RetVal();
            if (_complianceController.HasValidConnection)
            {
                // The supplied hash must equal the stored password string exactly; a missing or
                // disabled user falls to the invalid-credentials branch.
                if (user != null && passwordHash == user.Password && user.Enabled)
                {
                    // A user flagged to change password is refused even with correct credentials.
                    // The event is logged with an empty user field, while the message names the
                    // account.
                    if (user.ChangePassword)
                    {
                        retVal.Message = string.Format(ControllerStrings.UserOldPassword, user.UserName);
                        _complianceController.EventController.Add(new DbEvents(
                            EventType.ElectronicSignature, EventAction.FailedToSign, "", "",
                            string.Format(ControllerStrings.FailedToSign, UserName, objectName)));
                    }
                    else
                    {
                        var allowSig = false;
                        // Level 1 accepts any non-negative GroupId, so GroupId 0 passes and -1
                        // fails. Level 2 accepts only groups numbered below RoutineUser. Any other
                        // level leaves allowSig false and ends as an invalid-permission refusal.
                        switch (signingLevel)
                        {
                            case 1:
                                if (user.GroupId >= 0)
                                {
                                    allowSig = true;
                                }
                                break;
                            case 2:
                                if (user.GroupId < (int)UserGroups.RoutineUser)
                                {
                                    allowSig = true;
                                }
                                break;
                        }
                        if (allowSig)
                        {
                            retVal.Successful = true;
                        }
                        else
                        {
                            retVal.Message = ControllerStrings.InvalidPermission;
                            _complianceController.EventController.Add(new DbEvents(
                                EventType.ElectronicSignature, EventAction.AuthorizationFailure, user.UserName, "",
                                string.Format(ControllerStrings.FailedToSign, UserName, objectName)));
                        }
                    }
                }
                else
                {
                    retVal.Message = ControllerStrings.InvalidCredentials;
                    _complianceController.EventController.Add(new DbEvents(EventType.ElectronicSignature, EventAction.AuthorizationFailure, "", "",
                        string.Format(ControllerStrings.FailedToSign, UserName, objectName)));
                }
            }
            return retVal;
        }

        /// <summary>
        /// The object name used in events comes from the operation loaded at the given version. The
        /// user key is derived from the name so it can be compared with the stored level-one signer
        /// keys.
        /// </summary>
        public RetVal ValidateUserForSigningOp(string UserName, Guid objectId, int objectVersion, string passwordHash,
            int signingLevel)
        {
            var userGuid = Sha1Key.GuidFromString(UserName);
            var user = _complianceController.UsersController.GetUser(userGuid);
            var op = _complianceController.OpController.Load(objectId, objectVersion, false);

            var retVal = ValidateUserForSigning(user, passwordHash, signingLevel, op.Name, UserName);

            // A user who signed level one on this operation cannot also sign level two; user is
            // non-null here because success required it.
            if (retVal.Successful && signingLevel == 2 && op.LevelOneIdStrings.Contains(userGuid))
            {
                retVal.Successful = false;
                retVal.Message = ControllerStrings.CantSignOnMulti;
                _complianceController.EventController.Add(new DbEvents(EventType.ElectronicSignature, EventAction.SignOnMultiple,
                    user.UserName, "", string.Format(ControllerStrings.FailedToSignOnMulti, op.Name)));
            }

            return retVal;
        }
        public RetVal ValidateUserForSigningSample(string UserName, Guid objectId, string passwordHash,
            int signingLevel)
        {
            var userGuid = Sha1Key.GuidFromString(UserName);
            var user = _complianceController.UsersController.GetUser(userGuid);
            var op = _complianceController.SampleController.Load(objectId);

            var retVal = ValidateUserForSigning(user, passwordHash, signingLevel, op.Name, UserName);

            // Sample level-one signers come from a separate LoadDbSample call, which runs only
            // after the common validation succeeded.
            if (retVal.Successful && signingLevel == 2 &&
                _complianceController.SampleController.LoadDbSample(objectId).LevelOneSignatures.Any(x => x.User == userGuid))
            {
                retVal.Successful = false;
                retVal.Message = ControllerStrings.CantSignOnMulti;
                _complianceController.EventController.Add(new DbEvents(EventType.ElectronicSignature,
                    EventAction.SignOnMultiple,
                    user.UserName, "", string.Format(ControllerStrings.FailedToSignOnMulti, op.Name)));
            }
            
            return retVal;
        }

        public RetVal ValidateUserForSigningLibrary(string UserName, Guid libraryGuid, string passwordHash,
            int signingLevel)
        {
            var userGuid = Sha1Key.GuidFromString(UserName);
            var user = _complianceController.UsersController.GetUser(userGuid);
            var library = _complianceController.LibraryController.Load(libraryGuid);

            var retVal = ValidateUserForSigning(user, passwordHash, signingLevel, library.Name, UserName);

            // Applies the same level-one/level-two exclusion as for operations, using the
            // library's recorded level-one signer keys.
            if (retVal.Successful && signingLevel == 2 && library.LevelOneIdStrings.Contains(userGuid))
            {
                retVal.Successful = false;
                retVal.Message = ControllerStrings.CantSignOnMulti;
                _complianceController.EventController.Add(new DbEvents(EventType.ElectronicSignature, EventAction.SignOnMultiple,
                    user.UserName, "", string.Format(ControllerStrings.FailedToSignOnMulti, library.Name)));
            }

            return retVal;
        }

        public RetVal ValidateUserForSigningTraining(string UserName, Guid libraryGuid, string passwordHash,
            int signingLevel)
        {
            var userGuid = Sha1Key.GuidFromString(UserName);
            var user = _complianceController.UsersController.GetUser(userGuid);
            // Training sets are loaded through TrainingSetsController with the guid passed in
            // libraryGuid.
            var library = _complianceController.TrainingSetsController.Load(libraryGuid);

            var retVal = ValidateUserForSigning(user, passwordHash, signingLevel, library.Name, UserName);

            if (retVal.Successful && signingLevel == 2 && library.LevelOneIdStrings.Contains(userGuid))
            {
                retVal.Successful = false;
                retVal.Message = ControllerStrings.CantSignOnMulti;
                _complianceController.EventController.Add(new DbEvents(EventType.ElectronicSignature, EventAction.SignOnMultiple,
                    user.UserName, "", string.Format(ControllerStrings.FailedToSignOnMulti, library.Name)));
            }

            return retVal;
        }
        /// <summary>
        /// Returns the user only when it is enabled, matches the given password and belongs to a
        /// group below RoutineUser, otherwise null. It reads the user through
        /// ComplianceController.Singleton() rather than the injected controller and records no
        /// events.
        /// </summary>
        public DbUser ValidateUserToWithdrawSignatures(Guid userGuid, string userPassword)
        {
            DbUser returnValue = null;
            var user = ComplianceController.Singleton().UsersController.GetUser(userGuid);
            if (user != null && user.Enabled && user.Password == userPassword && user.GroupId < (int)UserGroups.RoutineUser)
            {
                returnValue = user;
            }
            return returnValue;
        }
    }

}
