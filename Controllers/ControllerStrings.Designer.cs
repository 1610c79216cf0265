namespace Controllers {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ControllerStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ControllerStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Controllers.ControllerStrings", typeof(ControllerStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string CantSignOnMulti {
            get {
                return ResourceManager.GetString("CantSignOnMulti", resourceCulture);
            }
        }
        
        public static string CreateUserDb {
            get {
                return ResourceManager.GetString("CreateUserDb", resourceCulture);
            }
        }
        
        public static string DEVICE_ERROR_DOWNLOAD_LIBRARIES {
            get {
                return ResourceManager.GetString("DEVICE_ERROR_DOWNLOAD_LIBRARIES", resourceCulture);
            }
        }
        
        public static string DEVICE_ERROR_DOWNLOAD_MODELS {
            get {
                return ResourceManager.GetString("DEVICE_ERROR_DOWNLOAD_MODELS", resourceCulture);
            }
        }
        
        public static string DEVICE_ERROR_DOWNLOAD_OP {
            get {
                return ResourceManager.GetString("DEVICE_ERROR_DOWNLOAD_OP", resourceCulture);
            }
        }
        
        public static string DEVICE_ERROR_FAILED_DB {
            get {
                return ResourceManager.GetString("DEVICE_ERROR_FAILED_DB", resourceCulture);
            }
        }
        
        public static string DEVICE_ERROR_FAILED_DOWNLOAD_AUDIT {
            get {
                return ResourceManager.GetString("DEVICE_ERROR_FAILED_DOWNLOAD_AUDIT", resourceCulture);
            }
        }
        
        public static string DEVICE_ERROR_FAILED_DOWNLOAD_SAMPLES {
            get {
                return ResourceManager.GetString("DEVICE_ERROR_FAILED_DOWNLOAD_SAMPLES", resourceCulture);
            }
        }
        
        public static string DEVICE_ERROR_SYNC_LIBRARIES {
            get {
                return ResourceManager.GetString("DEVICE_ERROR_SYNC_LIBRARIES", resourceCulture);
            }
        }
        
        public static string DEVICE_ERROR_SYNC_MODELS {
            get {
                return ResourceManager.GetString("DEVICE_ERROR_SYNC_MODELS", resourceCulture);
            }
        }
        
        public static string DEVICE_ERROR_SYNC_OP {
            get {
                return ResourceManager.GetString("DEVICE_ERROR_SYNC_OP", resourceCulture);
            }
        }
        
        public static string DEVICE_ERROR_SYNC_USERS {
            get {
                return ResourceManager.GetString("DEVICE_ERROR_SYNC_USERS", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_AUDIT_TRIAL {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_AUDIT_TRIAL", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_CLASS3 {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_CLASS3", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_COMPLETE {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_COMPLETE", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_ERROR {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_ERROR", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_LIB {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_LIB", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_LIB_UPDATE {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_LIB_UPDATE", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_MESSAGE {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_MESSAGE", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_MODELS {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_MODELS", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_MODELS_UPDATE {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_MODELS_UPDATE", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_OP {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_OP", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_OP_UPDATE {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_OP_UPDATE", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_SAMPLES {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_SAMPLES", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_TITLE {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_TITLE", resourceCulture);
            }
        }
        
        public static string DEVICE_SYNC_USERS {
            get {
                return ResourceManager.GetString("DEVICE_SYNC_USERS", resourceCulture);
            }
        }
        
        public static string DeviceFailedDownloadSST {
            get {
                return ResourceManager.GetString("DeviceFailedDownloadSST", resourceCulture);
            }
        }
        
        public static string DeviceGetLicensedLibsErr {
            get {
                return ResourceManager.GetString("DeviceGetLicensedLibsErr", resourceCulture);
            }
        }
        
        public static string DeviceUnresponsive {
            get {
                return ResourceManager.GetString("DeviceUnresponsive", resourceCulture);
            }
        }
        
        public static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        public static string FailedToSign {
            get {
                return ResourceManager.GetString("FailedToSign", resourceCulture);
            }
        }
        
        public static string FailedToSignOnMulti {
            get {
                return ResourceManager.GetString("FailedToSignOnMulti", resourceCulture);
            }
        }
        
        public static string FailSyncDeviceConfig {
            get {
                return ResourceManager.GetString("FailSyncDeviceConfig", resourceCulture);
            }
        }
        
        public static string FromDevice {
            get {
                return ResourceManager.GetString("FromDevice", resourceCulture);
            }
        }
        
        public static string FullNameChangdDb {
            get {
                return ResourceManager.GetString("FullNameChangdDb", resourceCulture);
            }
        }
        
        public static string GroupChangedDb {
            get {
                return ResourceManager.GetString("GroupChangedDb", resourceCulture);
            }
        }
        
        public static string IMPORT_ERROR_INCORRECTFILE {
            get {
                return ResourceManager.GetString("IMPORT_ERROR_INCORRECTFILE", resourceCulture);
            }
        }
        
        public static string IMPORT_LIBRARYEXISTS {
            get {
                return ResourceManager.GetString("IMPORT_LIBRARYEXISTS", resourceCulture);
            }
        }
        
        public static string IMPORT_OPERATINGPROCEDUREEXISTS {
            get {
                return ResourceManager.GetString("IMPORT_OPERATINGPROCEDUREEXISTS", resourceCulture);
            }
        }
        
        public static string IMPORT_SAMPLEEXISTS {
            get {
                return ResourceManager.GetString("IMPORT_SAMPLEEXISTS", resourceCulture);
            }
        }
        
        public static string IMPORT_TRAININGSET_EXISTS {
            get {
                return ResourceManager.GetString("IMPORT_TRAININGSET_EXISTS", resourceCulture);
            }
        }
        
        public static string ImportLibInArchive {
            get {
                return ResourceManager.GetString("ImportLibInArchive", resourceCulture);
            }
        }
        
        public static string ImportOpInArchive {
            get {
                return ResourceManager.GetString("ImportOpInArchive", resourceCulture);
            }
        }
        
        public static string ImportSampleInArchive {
            get {
                return ResourceManager.GetString("ImportSampleInArchive", resourceCulture);
            }
        }
        
        public static string ImportTrainingSetInArchive {
            get {
                return ResourceManager.GetString("ImportTrainingSetInArchive", resourceCulture);
            }
        }
        
        public static string InvalidCredentials {
            get {
                return ResourceManager.GetString("InvalidCredentials", resourceCulture);
            }
        }
        
        public static string InvalidPermission {
            get {
                return ResourceManager.GetString("InvalidPermission", resourceCulture);
            }
        }
        
        public static string LIBRARY_SAMPLE_ADDED {
            get {
                return ResourceManager.GetString("LIBRARY_SAMPLE_ADDED", resourceCulture);
            }
        }
        
        public static string LIBRARY_SAMPLE_DELETED {
            get {
                return ResourceManager.GetString("LIBRARY_SAMPLE_DELETED", resourceCulture);
            }
        }
        
        public static string ObjectEventDetails {
            get {
                return ResourceManager.GetString("ObjectEventDetails", resourceCulture);
            }
        }
        
        public static string ObjectEventDetailsComment {
            get {
                return ResourceManager.GetString("ObjectEventDetailsComment", resourceCulture);
            }
        }
        
        public static string ObjectRevertEventDetails {
            get {
                return ResourceManager.GetString("ObjectRevertEventDetails", resourceCulture);
            }
        }
        
        public static string ObjectRevertEventDetailsComment {
            get {
                return ResourceManager.GetString("ObjectRevertEventDetailsComment", resourceCulture);
            }
        }
        
        public static string ObjectSigned {
            get {
                return ResourceManager.GetString("ObjectSigned", resourceCulture);
            }
        }
        
        public static string ObjectSigWithdraw {
            get {
                return ResourceManager.GetString("ObjectSigWithdraw", resourceCulture);
            }
        }
        
        public static string PasswordChanged {
            get {
                return ResourceManager.GetString("PasswordChanged", resourceCulture);
            }
        }
        
        public static string RemovedAllUsers {
            get {
                return ResourceManager.GetString("RemovedAllUsers", resourceCulture);
            }
        }
        
        public static string Successful {
            get {
                return ResourceManager.GetString("Successful", resourceCulture);
            }
        }
        
        public static string SyncCouldNotAddUserDisabled {
            get {
                return ResourceManager.GetString("SyncCouldNotAddUserDisabled", resourceCulture);
            }
        }
        
        public static string SyncCouldNotAddUserPassword {
            get {
                return ResourceManager.GetString("SyncCouldNotAddUserPassword", resourceCulture);
            }
        }
        
        public static string SyncDisabledUsers {
            get {
                return ResourceManager.GetString("SyncDisabledUsers", resourceCulture);
            }
        }
        
        public static string SyncLibraryAdd {
            get {
                return ResourceManager.GetString("SyncLibraryAdd", resourceCulture);
            }
        }
        
        public static string SyncLibraryDelete {
            get {
                return ResourceManager.GetString("SyncLibraryDelete", resourceCulture);
            }
        }
        
        public static string SyncLicensedLibs {
            get {
                return ResourceManager.GetString("SyncLicensedLibs", resourceCulture);
            }
        }
        
        public static string SyncOpAdd {
            get {
                return ResourceManager.GetString("SyncOpAdd", resourceCulture);
            }
        }
        
        public static string SyncOpDelete {
            get {
                return ResourceManager.GetString("SyncOpDelete", resourceCulture);
            }
        }
        
        public static string SyncOpNotAdded {
            get {
                return ResourceManager.GetString("SyncOpNotAdded", resourceCulture);
            }
        }
        
        public static string SyncOpNotSigned {
            get {
                return ResourceManager.GetString("SyncOpNotSigned", resourceCulture);
            }
        }
        
        public static string SyncSampleAdd {
            get {
                return ResourceManager.GetString("SyncSampleAdd", resourceCulture);
            }
        }
        
        public static string SyncSst {
            get {
                return ResourceManager.GetString("SyncSst", resourceCulture);
            }
        }
        
        public static string SyncTrainingAdd {
            get {
                return ResourceManager.GetString("SyncTrainingAdd", resourceCulture);
            }
        }
        
        public static string SyncTrainingDelete {
            get {
                return ResourceManager.GetString("SyncTrainingDelete", resourceCulture);
            }
        }
        
        public static string SyncUserAdd {
            get {
                return ResourceManager.GetString("SyncUserAdd", resourceCulture);
            }
        }
        
        public static string SyncUserDisabled {
            get {
                return ResourceManager.GetString("SyncUserDisabled", resourceCulture);
            }
        }
        
        public static string ToDevice {
            get {
                return ResourceManager.GetString("ToDevice", resourceCulture);
            }
        }
        
        public static string TRAINING_SAMPLE_ADDED {
            get {
                return ResourceManager.GetString("TRAINING_SAMPLE_ADDED", resourceCulture);
            }
        }
        
        public static string TRAINING_SAMPLE_DELETED {
            get {
                return ResourceManager.GetString("TRAINING_SAMPLE_DELETED", resourceCulture);
            }
        }
        
        public static string UnknownGroup {
            get {
                return ResourceManager.GetString("UnknownGroup", resourceCulture);
            }
        }
        
        public static string UnknownUser {
            get {
                return ResourceManager.GetString("UnknownUser", resourceCulture);
            }
        }
        
        public static string UserDisabledDb {
            get {
                return ResourceManager.GetString("UserDisabledDb", resourceCulture);
            }
        }
        
        public static string UserEnabledDb {
            get {
                return ResourceManager.GetString("UserEnabledDb", resourceCulture);
            }
        }
        
        public static string UserOldPassword {
            get {
                return ResourceManager.GetString("UserOldPassword", resourceCulture);
            }
        }
    }
}
