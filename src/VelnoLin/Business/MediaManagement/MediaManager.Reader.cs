/*
 * Reads media either from the models held by _cachingStrategy or from _mediaBaseDataService, with
 * _modelBuilder turning the fetched DTOs into models. Most public methods start with
 * InitializeTaskAndThrowIfCanceled to get a task token and end that token through
 * _operationalTaskToken before they return, often in a finally block. A caller that passes its
 * token in therefore hands the ending of that token over to the callee. Long loads report through
 * a notification progress state machine and pass the task's cancellation token to the builder. The
 * DoesMediumExistAsync overloads take no task token and call the data service directly with a
 * query list and a CancellationToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Notifications.Dto.V1;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Resources;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Business.MediaManagement.MediaBase;

using ArgumentAssert = VelnoLin.Tools.Assertions.ArgumentAssert;
using FenterixResources = VelnoLin.Business.MediaManagement.Resources;

namespace VelnoLin.Business.MediaManagement

{
    public sealed partial class MediaManager
    {
        /// <summary>
        /// Loads every cached model in full and refreshes its preview. A model that fails to load
        /// is logged and dropped from the cache, and the loop goes on with the rest. When the cache
        /// is empty it ends the task and returns at once, so nothing is fetched.
        /// </summary>
        public async Task LoadEachModelAsync(Guid? taskToken = null)
        {
            InitializeTaskAndThrowIfCanceled(ref taskToken);

            if (_cachingStrategy.ModelCount == 0)
            {
                _operationalTaskToken.EndTask(taskToken.Value);
                return;
            }

            var progressStateMachine = GetNotificationProgressStateMachine(taskToken);
            progressStateMachine.AdvanceToStep(-1);

            // Models are built fresh from every stored DTO rather than taken from the cache. The
            // cache count only decides whether this work happens at all.
            var mediaBaseDtos = await GetAllMediaBaseDtosAsync(taskToken.Value);
            // The builder is given this task's cancellation token together with the progress
            // object, so canceling the task through _operationalTaskToken reaches the build.
            CancellationToken cancellationToken = _operationalTaskToken.GetCancellationToken(taskToken.Value);
            var allMedia = await _modelBuilder.BuildMediaBaseModelsAsync(
                mediaBaseDtos,
                progressStateMachine.GetProgress(),
                cancellationToken
            );

            // The builder must return one model per DTO: for 12 DTOs it must give 12 models, or
            // these assertions throw.
            ArgumentAssert.NotNull(allMedia, nameof(allMedia));
            ArgumentAssert.HasCount(mediaBaseDtos.Count, allMedia.Count, nameof(allMedia));

            try
            {
                // Models are loaded, and their previews created or refreshed, one at a time in the
                // order the builder returned them.
                foreach (var allMedium in allMedia)
                {                  

                    try
                    {
                        Logger?.Debug(string.Format(InternalMessages.DebugMedia, allMedium.Guid, allMedium.Key));
                        await allMedium.LoadAsync();
                        allMedium.CreateOrRefreshPreviewImage();
                    }
                    catch (Exception ex)
                    {
                        await NotifyIfPopupableException(ex);
                        Logger?.ErrorMultiline(new[] { "Could not load media", allMedium.LogicalName, "Descriptor", allMedium.Descriptor.ToString() }, ex);
                        _cachingStrategy.Remove(allMedium);
                    }
                }
            }
            finally
            {
                // The finally block ends the task whether the loop finishes or an exception
                // escapes it.
                _operationalTaskToken.EndTask(taskToken.Value);
            }
        }

        /// <summary>
        /// Returns the models from LockAndGetAllModels when the cache has any, with no data-service
        /// call. Otherwise it loads every DTO and builds models from them. For example, with 3
        /// cached models it returns those 3, and with an empty cache and 5 stored DTOs it builds
        /// and returns 5 models.
        /// </summary>
        public async Task<List<IMediaBaseModel>> GetAllMediaAsync(Guid? taskToken)
        {
            InitializeTaskAndThrowIfCanceled(ref taskToken);

            var token = taskToken.Value;

            if (_cachingStrategy.ModelCount == 0)
            {
                // The progress is reset first with text only, because the count is not known until
                // the DTOs arrive.
                OnProgressMaximumReset(this, new TextEventArgs(Resources.Resources.MediaManagerLoadingModelCount));

                var mediaBaseDtos = await DoForeignCallAsync(
                    () => _mediaBaseDataService.GetAllMediaAsync(),
                    nameof(_mediaBaseDataService.GetAllMediaAsync),
                    token,
                    true);

                // This path ends the task before each of its returns, as the cached path below does.
                if (mediaBaseDtos.Count == 0)
                {
                    _operationalTaskToken.EndTask(token);
                    return null;
                }
                
                // Once the DTOs are in, the progress maximum is reset to their count.
                OnProgressMaximumReset(this, new ResetProgressEventArgs(FenterixResources.Resources.Loading, Resources.Resources.MediaManagerProgressLoadingModelsFromDto, mediaBaseDtos.Count));

                var progressStateMachine = GetNotificationProgressStateMachine(taskToken);

                CancellationToken cancellationToken = _operationalTaskToken.GetCancellationToken(token);
                
                var result = await _modelBuilder.BuildMediaBaseModelsAsync(
                    mediaBaseDtos,
                    progressStateMachine.GetProgress(),
                    cancellationToken
                );

                // The built models are returned as the builder gives them, and nothing on this
                // path places them in _cachingStrategy.
                _operationalTaskToken.EndTask(token);

                return result;
            }
            
            var allModels = _cachingStrategy.LockAndGetAllModels();

            _operationalTaskToken.EndTask(token);

            return allModels;
        }

        /// <summary>
        /// Reports whether any stored medium still needs loading. It returns false when the store
        /// holds no media, or when every tree exists and none of its descriptors needs loading.
        /// Each tree is checked against the descriptors already known for this tenant.
        /// </summary>
        public async Task<bool> NeedsAnyLoadingAsync(Guid? taskToken = null)
        {
            InitializeTaskAndThrowIfCanceled(ref taskToken);

            var mediaBaseDtos = await GetAllMediaBaseDtosAsync(taskToken.Value);

            if (mediaBaseDtos.Count == 0)
                return false;

            // A model instance is taken from the factory only to read the tenant's known
            // descriptors.
            var media = _factory.GetInstance<IMediaBaseModel>();

            var allExistingMediaDescriptors = media.GetAllMediaBaseDescriptorDtos(_tenant);

            foreach (var mediaBaseDto in mediaBaseDtos)
            {
                // The first tree found missing makes the answer true without checking the
                // remaining trees.
                var exists = await MediaTreeExistsAsync(allExistingMediaDescriptors, mediaBaseDto);

                if (!exists)
                    return true;

                foreach (var mediaBaseDescriptorDto in mediaBaseDto.Descriptor.Items)
                {
                    // An item that already has a media mapping under this manager's Name needs no
                    // load.
                    var isLoadable = mediaBaseDescriptorDto.LogicalName.IsMediaLoadable(mediaBaseDescriptorDto.Category, Name);

                    if (isLoadable.DoesMediaMappingExist)
                        continue;

                    // The known descriptors are read again for each item that has no mapping.
                    var allMediaBaseDescriptorDtos = media.GetAllMediaBaseDescriptorDtos(_tenant);

                    if (allMediaBaseDescriptorDtos.Any(x => x.LogicalName.IsMediaLoadableUnsafe(x.Category, Name)))
                        continue;

                    // FirstOrDefault can give null when no descriptor matches the category. Such
                    // an item counts as needing a load.
                    var mediaDefinition = allMediaBaseDescriptorDtos.FirstOrDefault(x => string.Equals(x.Category.ToString(), mediaBaseDescriptorDto.Category.ToString()));

                    if (mediaDefinition == null)
                        return true;

                    // A definition whose logical and physical names differ needs a load. The test
                    // ignores case under the current culture, so "Scan" and "SCAN" count as equal,
                    // while "Scan" and "Scan2" do not.
                    if (!string.Equals(mediaDefinition.LogicalName, mediaDefinition.PhysicalName, StringComparison.CurrentCultureIgnoreCase))
                        return true;
                }
            }

            // Every tree exists and none of its descriptors needs loading.
            return false;
        }

        /// <summary>
        /// Decides how GetOrLoadMediaAsync treats a key: LoadIfNeeded by default, ForceLoad to
        /// reload a model that was found, and OnlyCheckMapping to return null instead of fetching
        /// one that was not found.
        /// </summary>
        public DataInitializationMode DataInitializationMode { get; set; } = DataInitializationMode.LoadIfNeeded;

        public async Task<IMediaBaseModel> GetOrLoadMediaAsync(int key, Guid? taskToken)
        {
            InitializeTaskAndThrowIfCanceled(ref taskToken);

            VelnoLin.Tools.Assertions.ArgumentAssert.InRangeOfAKey(key, nameof(key));

            var token = taskToken.Value;

            try
            {
                var mediaBaseModel = await GetMediaAsync(key, token);

                if (mediaBaseModel != null)
                {
                    // Under ForceLoad a model that was already found is loaded again, under the
                    // same task token.
                    if (DataInitializationMode == DataInitializationMode.ForceLoad)
                        await mediaBaseModel.LoadAsync(taskToken);

                    return mediaBaseModel;
                }

                // OnlyCheckMapping stops here: a model that was not found is reported as null,
                // with no fetch from the store.
                if (DataInitializationMode == DataInitializationMode.OnlyCheckMapping)
                    return null;

                // The existence check runs before the DTO is fetched, and a null DTO after it
                // still gives null.
                await AssertMediaBaseExistsAsync(key);

                var mediaBaseDto = await GetMediaBaseDtoAsync(key);

                if (mediaBaseDto == null)
                    return null;

                var internalResult = await BuildMediaBaseModelAsync(mediaBaseDto);

                return internalResult;
            }
            finally
            {
                // Every path ends the token here, including the early returns above and any
                // exception.
                _operationalTaskToken.EndTask(token);
            }
        }

        /// <summary>
        /// Works like GetOrLoadMediaAsync but with no mode handling and no existence check. It
        /// tries the cached model, then the cached DTO, and builds a model only from that DTO.
        /// </summary>
        public async Task<IMediaBaseModel> GetIfCachedMediaAsync(int key, Guid? taskToken)
        {
            InitializeTaskAndThrowIfCanceled(ref taskToken);

            VelnoLin.Tools.Assertions.ArgumentAssert.InRangeOfAKey(key, nameof(key));

            var token = taskToken.Value;

            IMediaBaseModel internalResult;

            try
            {
                var mediaBaseModel = await GetCachedMediaAsync(key, token);

                if (mediaBaseModel != null)
                    return mediaBaseModel;

                var mediaBaseDto = await GetCachedMediaBaseDtoAsync(key);

                if (mediaBaseDto == null)
                    return null;

                internalResult = await BuildMediaBaseModelAsync(mediaBaseDto);

                return internalResult;
            }
            finally
            {
                _operationalTaskToken.EndTask(token);
            }
        }

        public async Task<IMediaBaseModel> GetMediaAsync(int key, Guid? taskToken)
        {
            InitializeTaskAndThrowIfCanceled(ref taskToken);

            VelnoLin.Tools.Assertions.ArgumentAssert.InRangeOfAKey(key, nameof(key));

            return await GetMediaAsync(key, taskToken.Value);
        }

        /// <summary>
        /// Fetches the DTO for the root Guid and builds a model from it inside one
        /// DoForeignCallAsync, so both steps run under that wrapper. A missing root gives null.
        /// </summary>
        public async Task<IMediaBaseModel> LoadEntireMediaTreeAsync(Guid mediaGuid, Guid? taskToken)
        {
            InitializeTaskAndThrowIfCanceled(ref taskToken);

            IMediaBaseModel internalResult = await DoForeignCallAsync(
                async () =>
                {
                    var mediaBaseDto = await _mediaBaseDataService.GetMediaByRootAsync(mediaGuid, taskToken.Value);

                    if (mediaBaseDto == null)
                        return null;

                    return await BuildMediaBaseModelAsync(mediaBaseDto);
                },
                nameof(_mediaBaseDataService.GetMediaByRootAsync),
                taskToken);

            return internalResult;
        }

        /// <summary>
        /// Contains no await, so it runs synchronously and returns a completed task. A token
        /// created here because none was passed is ended right after the lookup, which is why
        /// OnMediaAnatomicRegionChanged does not end the one it gets.
        /// </summary>
        public async Task<IMediaBaseModel> GetCachedMediaAsync(Guid mediaGuid, Guid? taskToken = null)
        {
            InitializeTaskAndThrowIfCanceled(ref taskToken);
            IMediaBaseModel result = _cachingStrategy.TryGetCachedModel(mediaGuid);
            _operationalTaskToken.EndTask(taskToken.Value);
            return result;
        }

        public async Task<IPatientModel> GetPatientAsync(Guid? taskToken)
        {
            InitializeTaskAndThrowIfCanceled(ref taskToken);
            // The patient is looked up by the tenant's key.
            var result = await _patientManager.TryGetPatient(_tenant.GetKey(), taskToken.Value);
            return result;
        }

        public async Task<bool> DoesMediumExistAsync(int mediaId, CancellationToken cancellationToken = default)
        {
            // ConfigureAwait(false) lets the continuation run without the captured synchronization
            // context.
            var findOptions = new AndQueryList();
            findOptions.AddQueryEntry("Key", mediaId);

            var result = await _mediaBaseDataService.DoesMediumExistAsync(findOptions, cancellationToken).ConfigureAwait(false);
            return result;
        }

        public async Task<bool> DoesMediumExistAsync(Guid mediaGuid, CancellationToken cancellationToken = default)
        {
            var findOptions = new AndQueryList();
            findOptions.AddQueryEntry("Guid", mediaGuid);

            var result = await _mediaBaseDataService.DoesMediumExistAsync(findOptions, cancellationToken).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Both arguments are asserted non-null before the query is built. Both entries use Eq and
        /// go into one AndQueryList, together with the patient's key.
        /// </summary>
        public async Task<bool> DoesMediumExistAsync(IPatientModel patientModel, string importHash, CancellationToken cancellationToken)
        {
            Assertion.NotNull(patientModel, nameof(patientModel));
            Assertion.NotNull(importHash, nameof(importHash));

            var findOptions = new AndQueryList();
            findOptions.AddQueryEntry("PatientKey", patientModel.Key, QueryOperator.Eq);
            findOptions.AddQueryEntry("ImportHash", importHash, QueryOperator.Eq);

            var result = await _mediaBaseDataService.DoesMediumExistAsync(findOptions, cancellationToken).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Follows the same pattern as the import-hash overload, but matches the descriptor's
        /// logical name for this patient.
        /// </summary>
        public async Task<bool> DoesMediumExistByLogicalNameAsync(IPatientModel patientModel, string descriptorLogicalName, CancellationToken cancellationToken)
        {
            Assertion.NotNull(patientModel, nameof(patientModel));
            Assertion.NotNull(descriptorLogicalName, nameof(descriptorLogicalName));

            var findOptions = new AndQueryList();

            findOptions.AddQueryEntry("PatientKey", patientModel.Key, QueryOperator.Eq);
            findOptions.AddQueryEntry("LogicalName", descriptorLogicalName, QueryOperator.Eq);

            var result = await _mediaBaseDataService.DoesMediumExistAsync(findOptions, cancellationToken).ConfigureAwait(false);
            return result;
        }
    }

}
