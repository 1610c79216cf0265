/*
 * Converts between the instrument-facing SpectrumItem and the database Sample, turns spectrometer
 * model strings into SpectrometerType values, and maps event, event-action and direction enums to
 * display strings. ToSample and ToSpectrumItem copy fields in opposite directions between the two
 * shapes. Each wraps its whole mapping in a try block and returns null instead of throwing, so a
 * missing nested object or a malformed GUID string in the input yields a null result. The class
 * keeps no state between calls, so the methods can be called in any order. LibSampleToSpectrum
 * builds a lighter SpectrumItem from a library entry, carrying only spectrum data and a parent
 * group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.Common;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Sample;

// ReSharper disable once CheckNamespace
namespace Torratra.DataTypes
{
    /// <summary>
    /// All members are stateless extension methods; the class declares no fields.
    /// </summary>
    public static class DataTypesExtensions
    {
        /// <summary>
        /// Matches by substring and the first hit wins, so the order of the checks decides the
        /// result; a value matching nothing yields Unknown. Calling it on a null string throws at
        /// the first Replace, since an extension method does not guard its receiver.
        /// </summary>
        public static SpectrometerType GetSpectrometerType(this string value)
        {
            // The Linux instruments' families, named in their model names ("Mira M-2", "NorthFork", "WagonHound FIT")
            var family = value.Replace(" ", string.Empty).Replace("-", string.Empty).Replace("_", string.Empty);
            // The family checks use the normalized copy, so "A b-c_d" becomes "Abcd" and spacing
            // or punctuation in the model name does not matter. Each Original-suffixed value is
            // listed before the shorter name it contains, otherwise the shorter name would match
            // first. The enum member names are matched through ToString, so renaming a member
            // changes which string it recognizes.
            foreach (var type in new[] { SpectrometerType.NorthForkOriginal, SpectrometerType.NorthFork, SpectrometerType.XposeYouOriginal,
                         SpectrometerType.XposeYou, SpectrometerType.FoxCreek, SpectrometerType.RochesterMini, SpectrometerType.MiraM1, SpectrometerType.MiraM2 })
                if (family.Contains(type.ToString()))
                    return type;
            // These two are tested by literal rather than by enum name, still against the
            // normalized copy, because the returned member names differ from the text being
            // searched for.
            if (family.Contains("WagonHoundFIT"))
                return SpectrometerType.WagonHound_FIT;
            if (family.Contains("WagonHoundNIR"))
                return SpectrometerType.WagonHould_NIR;
            // From here on the checks use the raw value, not the normalized copy, and each marker
            // is tried in its dashed and undashed form. Because the family loop runs first, a
            // family name that contains one of these markers resolves to its family rather than to
            // these bare types.
            if (value.Contains("M-1") || value.Contains("M1"))
                return SpectrometerType.M1;
            if (value.Contains("M-2") || value.Contains("M2"))
                return SpectrometerType.M2;
            if (value.Contains("M-3") || value.Contains("M3"))
                return SpectrometerType.M3;
            if (value.Contains("M-4") || value.Contains("M4"))
                return SpectrometerType.M4;
            // Any of these three markers maps to the same Benchtop type.
            if (value.Contains("Sierra") ||
                value.Contains("IM-52") || value.Contains("Micro"))
                return SpectrometerType.Benchtop;
            // The longer CBEx-M marker must be tested before the plain CBEx one, since every value
            // containing it also contains CBEx and would otherwise map to CBEx.
            if (value.Contains("CBEx-M"))
                return SpectrometerType.CBExM;
            if (value.Contains("CBEx"))
                return SpectrometerType.CBEx;
            // The marker here contains a space and the later FFIR marker does not, so a spaced
            // name stops here as FFI while an unspaced one ending in R can still reach FFIR.
            if (value.Contains("Handy Ram"))
                return SpectrometerType.FFI;
            if (value.Contains("IDRaman"))
                return SpectrometerType.IDRaman;
            if (value.Contains("LCR"))
                return SpectrometerType.LCR;

            if (value.Contains("HandyRamR"))
                return SpectrometerType.FFIR;
            if (value.Contains("Custom"))
                return SpectrometerType.Custom;

            // Reached when no marker matched, which includes an empty string.
            return SpectrometerType.Unknown;
        }

        /// <summary>
        /// Maps the three known event types to their resource strings; any other value, including
        /// an out-of-range integer cast to the enum, gives UNDEFINED.
        /// </summary>
        public static string AsString(this EventType eventType)
		{
			// This initial value is always overwritten by the switch, whose default branch assigns
			// the same text.
			string str = DataTypesStrings.UNDEFINED;
			switch (eventType)
			{
				case EventType.Error:
					str = DataTypesStrings.EVENT_ERROR;
					break;
				case EventType.Information:
					str = DataTypesStrings.EVENT_INFORMATION;
					break;
				case EventType.Warning:
					str = DataTypesStrings.EVENT_WARNING;
					break;
				default:
					str = DataTypesStrings.UNDEFINED;
					break;
			}
			return str;
		}

		/// <summary>
		/// Translates each audit action into its DataTypesStrings text, one case per member. A new
		/// EventAction member needs its own case here, or it is shown with the generic UNDEFINED
		/// text.
		/// </summary>
		public static string AsString(this EventAction eventType)
		{
			// UndefinedError and the default branch produce different texts: UndefinedError yields
			// EVENTACTION_UNDEFINED, while an unlisted value falls to UNDEFINED, the same text the
			// event-type mapping uses.
			string str = DataTypesStrings.EVENTACTION_UNDEFINED;
			switch (eventType)
			{
				case EventAction.UndefinedError:
					str = DataTypesStrings.EVENTACTION_UNDEFINED;
					break;
				case EventAction.DatabaseCreated:
					str = DataTypesStrings.EVENTACTION_DATABASECREATED;
					break;
				case EventAction.TableEdited:
					str = DataTypesStrings.EVENTACTION_TABLEEDITED;
					break;
				case EventAction.DatabaseVersionChanged:
					str = DataTypesStrings.EVENTACTION_DATABASEVERSIONCHANGED;
					break;
				case EventAction.DatabaseBackup:
					str = DataTypesStrings.DatabaseBackedup;
					break;
				case EventAction.DatabaseRestored:
					str = DataTypesStrings.DatabaseRestored;
					break;
				case EventAction.UserAdded:
					str = DataTypesStrings.EVENTACTION_USERADDED;
					break;
				case EventAction.PasswordChanged:
					str = DataTypesStrings.EVENTACTION_PASSWORDCHANGED;
					break;
				case EventAction.UserEnabled:
					str = DataTypesStrings.EVENTACTION_USERENABLED;
					break;
				case EventAction.UserDisabled:
					str = DataTypesStrings.EVENTACTION_USERDISABLED;
					break;
				case EventAction.LoginFailed:
					str = DataTypesStrings.EVENTACTION_LOGINFAILED;
					break;
				case EventAction.LoginSucceded:
					str = DataTypesStrings.EVENTACTION_LOGINSUCCEDED;
					break;
				case EventAction.LogOut:
					str = DataTypesStrings.EVENTACTION_LOGOUT;
					break;
				case EventAction.AutoLogout:
					str = DataTypesStrings.EVENTACTION_AUTOLOGOUT;
					break;
				case EventAction.ForcedLogout:
					str = DataTypesStrings.EVENTACTION_FORCEDLOGOUT;
					break;
				case EventAction.PasswordExpired:
					str = DataTypesStrings.EVENTACTION_PASSWORDEXPIRED;
					break;
				case EventAction.UserChanged:
					str = DataTypesStrings.EVENTACTION_USERCHANGED;
					break;
				case EventAction.IncorrectPassword:
					str = DataTypesStrings.EVENTACTION_INCORRECTPASSWORD;
					break;
				case EventAction.InvalidPermissions:
					str = DataTypesStrings.EVENTACTION_INVALIDPERMISSIONS;
					break;
				case EventAction.InvalidCredentials:
					str = DataTypesStrings.EVENTACTION_INVALIDCREDENTIALS;
					break;
				case EventAction.OperatingProcedureAdded:
					str = DataTypesStrings.EVENTACTION_OPERATINGPROCEDUREADDED;
					break;
				case EventAction.OperatingProcedureSaved:
					str = DataTypesStrings.EVENTACTION_OPERATINGPROCEDURESAVED;
					break;
				case EventAction.ArchiveOperatingProcedure:
					str = DataTypesStrings.EVENTACTION_ARCHIVEDOPERATINGPROCEDURE;
					break;
				case EventAction.OpSetToSync:
					str = DataTypesStrings.EVENTACTION_OPSETTOSYNC;
					break;
				case EventAction.OpSetToNotSync:
					str = DataTypesStrings.EVENTACTION_OPSETTONOTSYNC;
					break;
				case EventAction.SaveSpectrum:
					str = DataTypesStrings.EVENTACTION_SAVESPECTRUM;
					break;
				case EventAction.TakeSpectrum:
					str = DataTypesStrings.EVENTACTION_TAKESPECTRUM;
					break;
				case EventAction.EditSample:
					str = DataTypesStrings.EVENTACTION_EDITSAMPLE;
					break;
				case EventAction.DeleteSample:
					str = DataTypesStrings.EVENTACTION_DELETESAMPLE;
					break;
				case EventAction.SaveSample:
					str = DataTypesStrings.EVENTACTION_SAVESAMPLE;
					break;
				case EventAction.ImportSample:
					str = DataTypesStrings.EVENTACTION_IMPORTSAMPLE;
					break;
				case EventAction.ExportSample:
					str = DataTypesStrings.EVENTACTION_EXPORTSAMPLE;
					break;
				case EventAction.RevertSample:
					str = DataTypesStrings.EVENTACTION_REVERTSAMPLE;
					break;
				case EventAction.CalibrationSuccess:
					str = DataTypesStrings.EVENTACTION_CALIBRATIONSUCCESS;
					break;
				case EventAction.CalibrationFailed:
					str = DataTypesStrings.EVENTACTION_CALIBRATIONFAILED;
					break;
				case EventAction.YCalibrationFail:
					str = DataTypesStrings.EVENTACTION_YCALIBRATIONFAILED;
					break;
				case EventAction.YCalibrationPass:
					str = DataTypesStrings.EVENTACTION_YCALIBRATIONSUCCESS;
					break;
				case EventAction.YCalibrationSetRatiosFail:
					str = DataTypesStrings.EVENTACTION_YCALIBRATIONSETRATIOSFAILED;
					break;
				case EventAction.YCalibrationSetRatiosPass:
					str = DataTypesStrings.EVENTACTION_YCALIBRATIONSETRATIOSSUCCESS;
					break;
				case EventAction.SuitabilityPass:
					str = DataTypesStrings.SuitabilityPass;
					break;
				case EventAction.SuitabilityFail:
					str = DataTypesStrings.SuitabilityFail;
					break;
				case EventAction.Sync:
					str = DataTypesStrings.InstrumentSync;
					break;
				case EventAction.OpLevelOneSign:
					str = DataTypesStrings.EVENTACTION_OPLEVELONESIGN;
					break;
				case EventAction.OpLevelTwoSign:
					str = DataTypesStrings.EVENTACTION_OPLEVELTWOSIGN;
					break;
				case EventAction.SampleLevelOneSign:
					str = DataTypesStrings.EVENTACTION_SAMPLELEVELONESIGN;
					break;
				case EventAction.SampleLevelTwoSign:
					str = DataTypesStrings.EVENTACTION_SAMPLELEVELTWOSIGN;
					break;
				case EventAction.SignatureWithdraw:
					str = DataTypesStrings.EVENTACTION_SIGNATUREWITHDRAW;
					break;
				case EventAction.LibraryLevelOneSign:
					str = DataTypesStrings.LibraryLevelOneSigned;
					break;
				case EventAction.LibraryLevelTwoSign:
					str = DataTypesStrings.LibraryLevelTwoSigned;
					break;
				case EventAction.TrainingLevelOneSign:
					str = DataTypesStrings.TrainingLevelOneSigned;
					break;
				case EventAction.TrainingLevelTwoSign:
					str = DataTypesStrings.TrainingLevelTwoSigned;
					break;
				case EventAction.NewLibrary:
					str = DataTypesStrings.EVENTACTION_NEWLIBRARY;
					break;
				case EventAction.SaveLibrary:
					str = DataTypesStrings.EVENTACTION_SAVELIBRARY;
					break;
				case EventAction.DeleteLibrary:
					str = DataTypesStrings.EVENTACTION_DELETELIBRARY;
					break;
				case EventAction.LibraryAddSample:
					str = DataTypesStrings.EVENTACTION_LIBRARYADDSAMPLE;
					break;
				case EventAction.LibraryDeleteSample:
					str = DataTypesStrings.EVENTACTION_LIBRARYDELETESAMPLE;
					break;
				case EventAction.NewTrainingSet:
					str = DataTypesStrings.EVENTACTION_NEWTRAININGSET;
					break;
				case EventAction.SaveTrainingSet:
					str = DataTypesStrings.EVENTACTION_SAVETRAININGSET;
					break;
				case EventAction.DeleteTrainingSet:
					str = DataTypesStrings.EVENTACTION_DELETETRAININGSET;
					break;
				case EventAction.CompliancePasswordRequirmentsChanged:
					str = DataTypesStrings.EVENTACTION_PASSWORDCOMPLIANCECHANGED;
					break;
				case EventAction.SaveCommentRequirmentChanged:
					str = DataTypesStrings.EventActionSaveCommentChanged;
					break;
				case EventAction.OperatingProcedureImported:
					str = DataTypesStrings.EVENTACTION_OPIMPORT;
					break;
				case EventAction.OperatingProcedureExported:
					str = DataTypesStrings.EVENTACTION_OPEXPORT;
					break;
				case EventAction.OperatingProcedureEdited:
					str = DataTypesStrings.EVENTACTION_OP_EDIT;
					break;
				case EventAction.OperatingProcedureReverted:
					str = DataTypesStrings.EVENTACTION_OP_REVERT;
					break;
				case EventAction.ExportLibrary:
					str = DataTypesStrings.EVENTACTION_LIBRARYEXPORT;
					break;
				case EventAction.ImportLibrary:
					str = DataTypesStrings.EVENTACTION_LIBRARYIMPORT;
					break;
				case EventAction.ArchiveLibrary:
					str = DataTypesStrings.EventActionArchiveLibrary;
					break;
				case EventAction.EditLibrary:
					str = DataTypesStrings.EVENTACTION_LIBRARY_EDIT;
					break;
				case EventAction.RevertLibrary:
					str = DataTypesStrings.EVENTACTION_LIBRARY_REVERT;
					break;
				case EventAction.ImportTrainingSet:
					str = DataTypesStrings.EVENTACTION_TRAININGSETIMPORT;
					break;
				case EventAction.ExportTrainingSet:
					str = DataTypesStrings.EVENTACTION_TRAININGSETEXPORT;
					break;
				case EventAction.ArchiveTrainingSet:
					str = DataTypesStrings.EventActionArchiveTraining;
					break;
				case EventAction.EditTrainingSet:
					str = DataTypesStrings.EVENTACTION_TRAINING_EDIT;
					break;
				case EventAction.RevertTrainingSet:
					str = DataTypesStrings.EVENTACTION_TRAINING_REVERT;
					break;
				case EventAction.CommentAdded:
					str = DataTypesStrings.EVENTACTION_COMMENT;
					break;
				case EventAction.TrainingAddSample:
					str = DataTypesStrings.EVENTACTION_TRAININGADDSAMPLE;
					break;
				case EventAction.TrainingDeleteSample:
					str = DataTypesStrings.EVENTACTION_TRAININGDELETESAMPLE;
					break;
                case EventAction.FailedToSign:
                    str = DataTypesStrings.FailedToSign;
                    break;
                case EventAction.FailedToSignMultiLevel:
                    str = DataTypesStrings.FailedToSignMultiLevel;
                    break;
                case EventAction.MiraCalVersionChange:
                    str = DataTypesStrings.MiraCalVersionChanged;
                    break;
                case EventAction.FirmwareVersionChanged:
                    str = DataTypesStrings.FirmwareVersionChanged;
                    break;
                case EventAction.FirmwarePackageUploaded:
                    str = DataTypesStrings.FirmwarePackageUploaded;
                    break;
                case EventAction.ServiceLogin:
                    str = DataTypesStrings.ServiceLogin;
                    break;
				// Members with no case above, and integers outside the enum, end here.
				default:
					str = DataTypesStrings.UNDEFINED;
					break;
			}
			return str;
		}

        /// <summary>
        /// Returns fixed English literals instead of resource strings: counterclockwise reads as
        /// In, clockwise as Out, and any other value gives Undefined.
        /// </summary>
        public static string AsString(this AngularDirection direction)
        {
            switch (direction)
            {
                case AngularDirection.CounterClockWise:
                    return "In";
                case AngularDirection.ClockWise:
                    return "Out";
                default:
                    return "Undefined";
            }
        }

        /// <summary>
        /// Being an extension method, it can be called on a null reference and returns true for it
        /// as well as for an empty string; whitespace counts as content.
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Builds a database Sample from an instrument SpectrumItem, nesting acquisition and
        /// post-processing settings into a new OperatingProcedure and hardware readings into
        /// SampleSpectrometerData. Any exception during the mapping, for example from a null
        /// spectrumItem or a malformed procedure GUID, is swallowed and null is returned, so
        /// callers must null-check the result. Version is always 1 here.
        /// </summary>
        public static Sample.Sample ToSample(this SpectrumItem spectrumItem)
        {
            Sample.Sample sample = null;

            try
            {
                // Numeric fields are narrowed where the types differ: IntTime and each calibration
                // parameter are cast to float, and a null parameter list becomes an empty one.
                // SpecifyKind only relabels the calibration time as UTC without shifting its
                // ticks, so a value held as local time keeps its clock reading.
                sample = new Sample.Sample()
                {
                    Name = spectrumItem.Name,
                    FirstWavenumber = spectrumItem.FirstWavenumber,
                    ResolutionFactor = spectrumItem.ResolutionFactor,
                    IntensitiesCount = spectrumItem.IntensitiesCount,
                    Version = 1,
                    Username = spectrumItem.Username,
                    Intensities = spectrumItem.Intensities,
                    OperatingProcedure = new OperatingProcedure()
                    {
                        AcquisitionMethod = new AcquisitionMethod()
                        {
                            Calibrated = spectrumItem.Calibrated,
                            AutoIntegration = spectrumItem.AutoInt,
                            IntegrationTime = (float)spectrumItem.IntTime,
                            LaserPower = spectrumItem.LaserPwrLevel,
                            Reference = spectrumItem.Referencing,
                            InternalAverages = spectrumItem.Averages,
                        },
						PostProcessing = new PostProcessing()
						{
							Baseline = spectrumItem.Baselined,
						},
                    },
                    SampleSpectrometerData = new SampleSpectrometerData()
                    {
                        SerialNumber = spectrumItem.SerialNum ?? string.Empty,
                        CalibrationParameters =
                            spectrumItem.CalParameters?.Select(x => (float)x).ToList() ??
                            new List<float>(),
                        Wavelength = spectrumItem.Wavelength,
                        LaserTemperature = spectrumItem.LdTemp,
                        ImagerTemperature = spectrumItem.ITemp,
                        PcbTemperature = spectrumItem.PcbTemp,
                        LastCalibrationDateTime = DateTime.SpecifyKind(spectrumItem.LastCalDateTime, DateTimeKind.Utc)
                    },
                };


                // A fresh random GUID is assigned first and kept when SampleId is null, empty or
                // not a valid GUID string; only a parsable string replaces it, so a failed parse
                // never leaves the default value behind.
                sample.SampleId = Guid.NewGuid();
                if (Guid.TryParse(spectrumItem.SampleId, out var sampleGuid))
                {
                    sample.SampleId = sampleGuid;
                }

                // Null or empty lot, batch and container ids become empty strings, and a null
                // source library name likewise; comment, CAS id, path and reference intensities
                // pass through unchanged, nulls included.
                sample.SampleMetaData = new SampleMetaData
                {
                    ReferenceIntensities = spectrumItem.RefIntensities,
                    SaveLocation = spectrumItem.Path,
                    Comment = spectrumItem.Comment,
                    CasId = spectrumItem.CasId,
                    LotId = string.IsNullOrEmpty(spectrumItem.LotId) ? string.Empty : spectrumItem.LotId,
                    BatchId = string.IsNullOrEmpty(spectrumItem.Batch) ? string.Empty : spectrumItem.Batch,
                    Container = string.IsNullOrEmpty(spectrumItem.Container) ? string.Empty : spectrumItem.Container,
                    SourceLibraryName = spectrumItem.SourceLibrary ?? string.Empty
                };
                
                // Firmware strings are copied as they are; the reverse conversion also joins the
                // first two into a single FirmwareVersion string.
                sample.SampleVersionData = new VersionData()
                {
                    MqxFoxCreekVersion = spectrumItem.MqxFoxCreekFirmwareVersion,
                    VcommNorthForkVersion = spectrumItem.VcommNorthForkFirmwareVersion,
                    WagonHoundVersion = spectrumItem.WagonHoundFirmwareVersion,
                    KernelVersion = spectrumItem.OSFirmwareVersion
                };

                // ToLocalTime converts a UTC or unspecified-kind time to local and leaves a local
                // one unchanged, so the DateTimeOffset carries the machine's offset and
                // ToUnixTimeSeconds yields the same instant whatever the kind. Fractions of a
                // second are dropped: 12:00:30.9 becomes the second for 12:00:30.
                var acquired = new DateTimeOffset(spectrumItem.AcquireDateTime.ToLocalTime());
                // Author is a fresh User with no details filled in.
                sample.ComplianceMetaData = new ComplianceMetaData
                {
                    Created = new GlobalDateTime(acquired.ToUnixTimeSeconds()).UnixTime,
                    Author = new User(),
                };
                // A newly converted sample counts as unmodified, so its last-modified time equals
                // its creation time.
                sample.ComplianceMetaData.LastModified = sample.ComplianceMetaData.Created;

                // new Guid throws on bad input, which sends control to the catch and makes the
                // whole conversion return null rather than a sample without a procedure id. The
                // same value fills both the sample's procedure reference and the nested
                // procedure's own Guid, keeping the two equal.
                if (spectrumItem.OperatingProcedure != null)
                {
                    sample.OperatingProcedureGuid = new Guid(spectrumItem.OperatingProcedure.Guid);
                    sample.OperatingProcedure.Guid = new Guid(spectrumItem.OperatingProcedure.Guid);
                    sample.OperatingProcedure.Name = spectrumItem.OperatingProcedure.Name;
                    sample.OperatingProcedure.Version = spectrumItem.OperatingProcedure.Version;
                }

                // The list is always created, so Results is empty rather than null when the item
                // has no correlations or mixtures.
                sample.Results = new List<SampleResult>();

                // Both conditions guard against a null list and an empty one; with neither
                // present, this method sets no primary model.
                if (spectrumItem.Correlations != null && spectrumItem.Correlations.Any())
                {
                    // Correlation hits lead to a Pearson model being attached as the procedure's
                    // primary model; its constructor arguments are constants, not values read from
                    // the item.
                    var model = new Pearson("Pearson", 0.85, 3, null);
                    sample.OperatingProcedure.PrimaryModel = new Model(model);

                    // Select is lazy; the projection runs while the loop below enumerates it,
                    // producing one SampleResult per correlation in source order.
                    var corrRes = spectrumItem.Correlations.Select((correlationItem) => new SampleResult
                    {
                        ResultType = ResultType.Pearson,
                        Name = correlationItem.Name,
                        SourceLibraryName = correlationItem.SourceLibrary,
                        Intensities = correlationItem.Intensities,
                        FirstWavenumber = correlationItem.FirstWavenumber,
                        IntensitiesCount = correlationItem.IntensitiesCount,
                        ResultScore = correlationItem.MatchScore,
                        ResultDetails = correlationItem.Comment,
                    });
                    foreach (var sampleResult in corrRes)
                    {
                        sample.Results.Add(sampleResult);
                    }
                }

                if (spectrumItem.Mixtures != null && spectrumItem.Mixtures.Any())
                {
                    // When mixtures exist the primary model is cleared, even if the correlation
                    // step just set it. The results list still keeps the correlation entries ahead
                    // of the mixture entries, each tagged by its ResultType.
                    sample.OperatingProcedure.PrimaryModel = null;

                    var mixRes = spectrumItem.Mixtures.Select((correlationItem) => new SampleResult
                    {
                        ResultType = ResultType.Mixture,
                        Name = correlationItem.Name,
                        SourceLibraryName = correlationItem.SourceLibrary,
                        Intensities = correlationItem.Intensities,
                        FirstWavenumber = correlationItem.FirstWavenumber,
                        IntensitiesCount = correlationItem.IntensitiesCount,
                        ResultScore = correlationItem.MatchScore,
                        ResultDetails = correlationItem.Comment,
                    });
                    foreach (var sampleResult in mixRes)
                    {
                        sample.Results.Add(sampleResult);
                    }
                }


                // The validation outcome is copied field by field into a new PValueResult, kept
                // apart from Results; without validation PValueResult is not set here.
                if(spectrumItem.Validation != null)
                {
                    sample.PValueResult = new PValueResult();
                    sample.PValueResult.Name = spectrumItem.Validation.Name;
                    sample.PValueResult.SampleName = spectrumItem.Validation.SampleName;
                    sample.PValueResult.Guid = spectrumItem.Validation.Guid;
                    sample.PValueResult.Version = spectrumItem.Validation.Version;
                    sample.PValueResult.Passed = spectrumItem.Validation.Passed;
                    sample.PValueResult.ConfidenceInterval = spectrumItem.Validation.ConfidenceInterval;
                    sample.PValueResult.PValue = spectrumItem.Validation.PValue;
                }

                if(spectrumItem.Tip != null)
                {
                    // The tip type is passed through AttachmentTipTypesHelper.AsType with
                    // AttachmentTipTypes.Undefined as its first argument, and the serial number is
                    // copied afterwards onto the new SmartTipInfo.
                    sample.SmartTip = new SmartTipInfo(AttachmentTipTypesHelper.AsType(AttachmentTipTypes.Undefined, spectrumItem.Tip.Type));
                    sample.SmartTip.SerialNumber = spectrumItem.Tip.VelvivelSerialNumber;
                }
            }
            catch (Exception)
            {
                // Any failure discards the partly built sample, so a caller receives either a
                // complete mapping or null.
                sample = null;
            }

            return sample;
        }

        /// <summary>
        /// Flattens a Sample back into an instrument SpectrumItem. It dereferences
        /// OperatingProcedure with its AcquisitionMethod and PostProcessing,
        /// SampleSpectrometerData, SampleMetaData, ComplianceMetaData and SampleVersionData without
        /// checks, so a sample missing any of them raises an exception that the catch turns into a
        /// null result.
        /// </summary>
        public static SpectrumItem ToSpectrumItem(this Sample.Sample sample)
        {
            SpectrumItem spectrumItem = null;

            try
            {
                // Fields with no Sample counterpart get constants: both Gauss settings and
                // LaserPwr are 0 and Bins is 1. Calibration parameters widen from float to double,
                // with a null list becoming empty. FirmwareVersion joins two stored versions with
                // one space, so versions a and b give "a b", or " b" when the first is null.
                spectrumItem = new SpectrumItem()
                {
                    Name = sample.Name,
                    Username = sample.Username,
                    SampleId = sample.SampleId.ToString(),
                    IntTime = sample.OperatingProcedure.AcquisitionMethod.IntegrationTime,
                    SerialNum = sample.SampleSpectrometerData.SerialNumber,
                    AcquireDateTime = new GlobalDateTime(sample.ComplianceMetaData.Created).ToDateTime().UtcDateTime,
                    Comment = sample.SampleMetaData.Comment,
                    ITemp = sample.SampleSpectrometerData.ImagerTemperature,
                    FirstWavenumber = sample.FirstWavenumber,
                    Intensities = sample.Intensities,
                    Calibrated = sample.OperatingProcedure.AcquisitionMethod.Calibrated,
                    CalParameters = sample.SampleSpectrometerData.CalibrationParameters?.Select(x => (double)x).ToList() ?? new List<double>(),
                    CasId = sample.SampleMetaData.CasId,
                    RefIntensities = sample.SampleMetaData.ReferenceIntensities,
                    AutoInt = sample.OperatingProcedure.AcquisitionMethod.AutoIntegration,
                    Referencing = sample.OperatingProcedure.AcquisitionMethod.Reference,
                    Baselined = sample.OperatingProcedure.PostProcessing.Baseline,
                    GaussSigma = 0,
                    GaussThreshold = 0,
                    LaserPwr = 0,
                    Wavelength = sample.SampleSpectrometerData.Wavelength,
                    LdTemp = sample.SampleSpectrometerData.LaserTemperature,
                    PcbTemp = sample.SampleSpectrometerData.PcbTemperature,
                    Averages = sample.OperatingProcedure.AcquisitionMethod.InternalAverages,
                    IntensitiesCount = sample.IntensitiesCount,
                    Bins = 1,
                    LastCalDateTime = sample.SampleSpectrometerData.LastCalibrationDateTime,
                    SourceLibrary = sample.SampleMetaData.SourceLibraryName,
                    FirmwareVersion = $"{sample.SampleVersionData.MqxFoxCreekVersion} {sample.SampleVersionData.VcommNorthForkVersion}",
                    MqxFoxCreekFirmwareVersion = sample.SampleVersionData.MqxFoxCreekVersion,
                    VcommNorthForkFirmwareVersion = sample.SampleVersionData.VcommNorthForkVersion,
                    WagonHoundFirmwareVersion = sample.SampleVersionData.WagonHoundVersion,
                    OSFirmwareVersion = sample.SampleVersionData.KernelVersion,
                    ResolutionFactor = sample.ResolutionFactor,
                    LaserPwrLevel = sample.OperatingProcedure.AcquisitionMethod.LaserPower,
                };

                //Batch and lot id don't appear to be saved, get them from the OP.
                if (sample.OperatingProcedure.SelectionCriteria != null)
                {
                    // The initializer above leaves Batch and LotId unset, so when
                    // SelectionCriteria is null they keep SpectrumItem's own defaults.
                    spectrumItem.Batch = sample.OperatingProcedure.SelectionCriteria.BatchId.ToString();
                    spectrumItem.LotId = sample.OperatingProcedure.SelectionCriteria.LotId.ToString();
                }

                if (sample.Results != null && sample.Results.Any())
                {
                    //There is a chance that we have a result list of ONLY PValue, in which case don't go searching in here.
                    spectrumItem.MatchScore = sample.Results[0].ResultScore;
                    // MatchScore is taken from the first result whatever its type, before any
                    // filtering. The loop then skips PValue entries and sorts the rest by type:
                    // Pearson results go to Correlations and Mixture results to Mixtures, while a
                    // result of any other type is built and then dropped. IntensitiesCount is not
                    // copied onto the CorrelationItem.
                    foreach (var result in sample.Results.Where(n=> !n.ResultType.Equals(ResultType.PValue)))
                    {
                        var corr = new CorrelationItem
                        {
                            Name = result.Name,
                            SourceLibrary = result.SourceLibraryName,
                            Intensities = result.Intensities,
                            FirstWavenumber = result.FirstWavenumber,
                            MatchScore = result.ResultScore,
                            Comment = result.ResultDetails,
                        };
                        switch (result.ResultType)
                        {
                            case ResultType.Pearson:
                                spectrumItem.Correlations.Add(corr);
                                break;
                            case ResultType.Mixture:
                                spectrumItem.Mixtures.Add(corr);
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // As in ToSample, any failure yields null rather than a partly filled item.
                spectrumItem = null;
            }
            return spectrumItem;
        }

        /// <summary>
        /// Wraps a library entry as a SpectrumItem holding only its id, name, spectrum data and
        /// owning group; acquisition settings, metadata and results stay at SpectrumItem's
        /// defaults. Unlike the other conversions it has no try block, so a null libSample throws
        /// to the caller.
        /// </summary>
        public static SpectrumItem LibSampleToSpectrum(this LibrarySample libSample, SpectrumGroup parent)
        {
            return new SpectrumItem
            {
                Intensities = libSample.Intensities,
                Id = libSample.Id,
                Name = libSample.Name,
                FirstWavenumber = libSample.FirstWavenumber,
                ResolutionFactor = libSample.ResolutionFactor,
                IntensitiesCount = libSample.IntensitiesCount,
                Parent = parent,
            };
        }
    }
}
