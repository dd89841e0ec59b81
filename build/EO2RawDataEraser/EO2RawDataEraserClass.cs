/*
 * Erases stored raw image data of media summaries that are older than a retention period. Erase
 * takes the category parameters and, for each valid one, walks every patient from PatientManager
 * and every media summary from MediaSummaryGateway. It tests each summary's age with
 * CheckMediaSummaryForAge and passes expired ones to EraseEO2RawData. That method confirms the
 * descriptor and the RawImageDTO entry, marks the entry as being deleted, removes its binary
 * entries through SerializationExtensions and then removes the entry itself. All services come
 * from the context given to the constructor: the logger is required there, and the other services
 * are checked again on every Erase call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Evvovik.EO2RawDataEraser
{
    using Evvovik.Acquisition.SidexisServer.DTOs;
    using Evvovik.Api.RawDataEraser.V2;

    public class EO2RawDataEraserClass : IRawDataEraser
    {
        /// <summary>
        /// Source of every service used here; after construction only LoggerService is known to be
        /// non-null.
        /// </summary>
        private readonly IRawDataEraserContext _rawDataEraserContext;

        /// <summary>
        /// Throws ArgumentException when the context or its logger is null, since every path below
        /// logs through it without a check. A missing patient, media summary or metadata service
        /// only causes a warning, so construction succeeds and Erase later logs errors and does
        /// nothing.
        /// </summary>
        public EO2RawDataEraserClass(IRawDataEraserContext rawDataEraserContext)
        {
            if (rawDataEraserContext == null || rawDataEraserContext.LoggerService == null)
            {
                throw new ArgumentException("LoggerService required", "rawDataEraserContext");
            }

            _rawDataEraserContext = rawDataEraserContext;

            if (_rawDataEraserContext.PatientManager == null || _rawDataEraserContext.MediaSummaryGateway == null || _rawDataEraserContext.MetadataFacade == null)
            {
                Logger.Warn("Eo2rawDataEraser will not do anything - missing data.");
            }
        }

        /// <summary>
        /// Read from the context on each use, not cached.
        /// </summary>
        private ILoggerFacade Logger
        {
            get { return _rawDataEraserContext.LoggerService; }
        }

        /// <summary>
        /// Invariant culture keeps numbers and times in log messages independent of the machine's
        /// locale.
        /// </summary>
        private static readonly IFormatProvider FormatProvider = CultureInfo.InvariantCulture;

        /// <summary>
        /// The category GUID in this description is the only one Erase acts on.
        /// </summary>
        public EraserDescription GetDescription()
        {
            return EraserDescriptionHelpers.EraserPluginDescription;
        }

        public void Erase(IList<CategoryEraseParameters> parameters)
        {
            var referenceTimeUtc = DateTime.UtcNow;
            this.Erase(parameters, referenceTimeUtc);
        }

        /// <summary>
        /// A null list is logged and ignored, and null items are skipped. Each item with the eraser
        /// category GUID and at least the minimum retention starts a full pass over all patients.
        /// Two such items therefore cause two passes, and summaries erased in the first pass no
        /// longer pass HasEo2RawData in the second.
        /// </summary>
        public void Erase(IList<CategoryEraseParameters> parameters, DateTime referenceTimeUtc)
        {
            if (parameters == null)
            {
                Logger.Error("Erase called with parameters==null");
                return;
            }

            Logger.Debug(string.Format(FormatProvider, "Erase called with |parameters|={0} referenceTimeUtc={1:u}", parameters.Count, referenceTimeUtc));

            // The constructor only warns, so the services are checked again here; each missing one
            // is logged separately before returning without erasing anything.
            if (_rawDataEraserContext.PatientManager == null || _rawDataEraserContext.MediaSummaryGateway == null || _rawDataEraserContext.MetadataFacade == null)
            {
                if (_rawDataEraserContext.PatientManager == null)
                {
                    Logger.Error("Patientmanager is null");
                }

                if (_rawDataEraserContext.MediaSummaryGateway == null)
                {
                    Logger.Error("MediaSummaryGateway is null");
                }

                if (_rawDataEraserContext.MetadataFacade == null)
                {
                    Logger.Error("MetadataFacade is null");
                }

                return;
            }

            // Holds wrapped InvalidOperationException failures so that one failing media summary
            // does not stop the loops.
            var newExceptionList = new List<Exception>();

            foreach (var parameter in parameters)
            {
                if (parameter == null)
                {
                    continue;
                }

                Logger.Debug(string.Format(FormatProvider, "Erase param: Guid={0:N} Days={1}", parameter.Guid, parameter.EffectiveRetentionPeriodInDays));

                if (parameter.Guid != EraserConfig.EraserCategory)
                {
                    Logger.Warn(string.Format(FormatProvider, "Erase: Unknown category GUID found in params - skipped: {0:N}", parameter.Guid));

                    continue;
                }

                // Zero or negative retention is below the minimum of one day and is skipped.
                if (parameter.EffectiveRetentionPeriodInDays < EraserConfig.EffectiveRetentionPeriodInDaysMinimum)
                {
                    Logger.Info(string.Format(FormatProvider, "Erase: Don't like Days={0}, skipped.", parameter.EffectiveRetentionPeriodInDays));

                    continue;
                }

                var patientGuids = _rawDataEraserContext.PatientManager.GetPatientGuids();

                Logger.Debug(string.Format(FormatProvider, "Erase processing |{0}| patients", patientGuids.LongCount()));

                // Counts summaries only for the debug log, treating a null result as zero; the
                // patient loop fetches the summaries again.
                var mediaSummaryCount = patientGuids.Sum(patGuid => (_rawDataEraserContext.MediaSummaryGateway.GetMediaSummariesByPatientGuid(patGuid) ?? new IMediaSummaryFacade[0]).LongCount());

                Logger.Debug(string.Format(FormatProvider, "Erase processing |{0}| media summaries", mediaSummaryCount));

                // Patient loop: select media summaries
                foreach (var patientGuid in patientGuids)
                {
                    var mediaSummaries = _rawDataEraserContext.MediaSummaryGateway.GetMediaSummariesByPatientGuid(patientGuid);

                    if (mediaSummaries == null)
                    {
                        continue;
                    }

                    // MediaSummary loop: select media summaries by age and existence of specific data
                    foreach (var mediaSummary in mediaSummaries.Where(x => x != null))
                    {
                        // The anonymous object prints as "{ Id = ..., DescriptorLogicalName = ...,
                        // Name = ... }" in the message.
                        Logger.Debug(string.Format(FormatProvider, "Erase ms: {0}, CreationTimeStamp: {1:u}", new { mediaSummary.Id, mediaSummary.DescriptorLogicalName, mediaSummary.Name }, mediaSummary.CreationTimeStamp));

                        var isExpired = this.CheckMediaSummaryForAge(mediaSummary, parameter.EffectiveRetentionPeriodInDays, referenceTimeUtc);

                        if (!isExpired)
                        {
                            continue;
                        }

                        try
                        {
                            // The boolean result is not used here. InvalidOperationException from
                            // loading or deleting is wrapped with the summary's identity and kept,
                            // while any other exception propagates out of Erase.
                            this.EraseEO2RawData(mediaSummary);
                        }
                        catch (InvalidOperationException exception)
                        {
                            newExceptionList.Add(new Exception(string.Format(FormatProvider, "Failed to erase ms: {0}, CreationTimeStamp: {1:u}", new { mediaSummary.Id, mediaSummary.DescriptorLogicalName, mediaSummary.Name }, mediaSummary.CreationTimeStamp), exception));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the reference time is strictly later than the creation time plus
        /// the retention days. A UTC stamp is used as is; a Local or Unspecified stamp gets one day
        /// added and is relabelled UTC without conversion. Example: UTC stamp T with 180 days is
        /// kept until T+180d, so a reference exactly at T+180d gives false and one tick later gives
        /// true.
        /// </summary>
        private bool CheckMediaSummaryForAge(IMediaSummaryFacade mediaSummary, int effectiveRetentionPeriodInDays, DateTime currentReferenceTimeUtc)
        {
            try
            {
                var creationTimeStamp = mediaSummary.CreationTimeStamp.Kind == DateTimeKind.Utc
                                            ? mediaSummary.CreationTimeStamp
                                            : DateTime.SpecifyKind(mediaSummary.CreationTimeStamp.AddDays(1), DateTimeKind.Utc);

                // Stamps earlier than MinTrustedTimeUtc are never selected, whatever the
                // retention.
                if (EraserConfig.MinTrustedTimeUtc.CompareTo(creationTimeStamp) > 0)
                {
                    // ms.CreationTimeStamp before 2014-01-01 is not trusted, skip
                    return false;
                }

                // AddDays throws ArgumentOutOfRangeException if the sum passes DateTime.MaxValue;
                // the catch below treats that case as not expired.
                var keepUntilTimeUtc = creationTimeStamp.AddDays(effectiveRetentionPeriodInDays);

                var result = currentReferenceTimeUtc.CompareTo(keepUntilTimeUtc) > 0;

                Logger.Debug(string.Format(FormatProvider, "Erase keepUntilTimeUtc={0:u}, currentReferenceTimeUtc={1:u}, selectToErase={2}", keepUntilTimeUtc, currentReferenceTimeUtc, result));

                // return true is media summary is too old
                return result;
            }
            catch (ArgumentOutOfRangeException)
            {
                // too long day value
                Logger.Info("Erase: Overflow in AddDays, skipped.");
                return false;
            }
        }

        /// <summary>
        /// True only for a non-null summary whose descriptor name equals DescriptorLogicalName2D
        /// (ordinal, case-sensitive) and that has a RawImageDTO entry under the eraser's namespace
        /// and key.
        /// </summary>
        private bool HasEo2RawData(IMediaSummaryFacade mediaSummary)
        {
            if (mediaSummary == null)
            {
                return false;
            }

            if (mediaSummary.DescriptorLogicalName != EraserConfig.DescriptorLogicalName2D)
            {
                return false;
            }

            return this._rawDataEraserContext.MetadataFacade.HasMetadata(mediaSummary.Guid, EraserConfig.MetadataNamespace, EraserConfig.MetadataPath);
        }

        /// <summary>
        /// Returns false with nothing changed when there is no raw data entry, the eraser version
        /// is not 1, or deletion was already marked. Returns true after the blobs and the entry are
        /// removed.
        /// </summary>
        private bool EraseEO2RawData(IMediaSummaryFacade mediaSummary)
        {
            if (!this.HasEo2RawData(mediaSummary))
            {
                return false;
            }

            RawImageDTO rawImageDTO;

            try
            {
                // Loads the entry together with its RawDataCorrected blobs. Malformed XML makes
                // XmlSerializer throw InvalidOperationException, which is logged and rethrown to
                // Erase.
                rawImageDTO = SerializationExtensions.TryLoadMetadata<RawImageDTO>(this._rawDataEraserContext.MetadataFacade, mediaSummary.Guid, EraserConfig.MetadataNamespace, EraserConfig.MetadataPath);
            }
            catch (InvalidOperationException exception)
            {
                Logger.Error(string.Format(FormatProvider, "TryLoadMetadata: Deserialize RawImageDTO failed: \"{0}\".", exception.Message));

                throw;
            }

            // Only entries with eraser version 1 are handled; any other value leaves the data in
            // place.
            if (rawImageDTO.EraserVersion != 1)
            {
                return false;
            }

            if (rawImageDTO.DeletionStarted)
            {
                // Erasing previously started - it will be corrected in future run
                return false;
            }

            var parentGuidString = mediaSummary.ParentGuid == null ? "without ParentGuid" : "with ParentGuid " + mediaSummary.ParentGuid.Value.ToString("N", FormatProvider);

            Logger.Info(string.Format(FormatProvider, "Erasing media summary with CreationTimeStamp {0:u}, Guid {1:N} {2}, DescriptorLogicalName=\"{3}\".", mediaSummary.CreationTimeStamp, mediaSummary.Guid, parentGuidString, mediaSummary.DescriptorLogicalName));

            // Mark as erasing started to avoid multiple cleanup tasks delete e.g. RawImage files twice as DTO removed after RawImages are physically deleted
            rawImageDTO.DeletionStarted = true;

            // RawDataCorrected is XmlIgnore, so the saved XML holds only the flags. The save
            // overwrites the main entry and leaves the blob entries for the next step.
            var stream = rawImageDTO.ToStream();

            try
            {
                // The finally releases the stream even when the save throws.
                this._rawDataEraserContext.MetadataFacade.SaveMetadata(mediaSummary.Guid, EraserConfig.MetadataNamespace, EraserConfig.MetadataPath, stream);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }

            try
            {
                // This reloads the main entry just saved and uses its XmlIgnore properties to work
                // out blob keys, so it must run before DeleteMetadata; with the main entry gone it
                // would find nothing to delete.
                SerializationExtensions.DeleteMetadataBinaryData<RawImageDTO>(this._rawDataEraserContext.MetadataFacade, mediaSummary.Guid, EraserConfig.MetadataNamespace, EraserConfig.MetadataPath);
            }
            catch (InvalidOperationException exception)
            {
                Logger.Error(string.Format(FormatProvider, "DeleteMetadataBinaryData: Deserialize RawImageDTO failed: \"{0}\".", exception.Message));

                throw;
            }

            this._rawDataEraserContext.MetadataFacade.DeleteMetadata(mediaSummary.Guid, EraserConfig.MetadataNamespace, EraserConfig.MetadataPath);

            return true;
        }
    }
}
