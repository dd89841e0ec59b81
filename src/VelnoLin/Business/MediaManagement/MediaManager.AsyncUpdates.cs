/*
 * Reacts to an anatomic-region change on a cached medium, and refreshes finding-related data on
 * every medium that GetAllMediaAsync returns, each under task tokens from _operationalTaskToken.
 * Both public methods here take a token, do their work and see it ended on a normal return: one
 * ends its own token in a finally block, and the other leaves that to GetAllMediaAsync.
 * MediaTreeExistsAsync first checks the known descriptors under _refLock, and it asks the data
 * service only when that check fails.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Xml.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Extensions;
using VelnoLin.Resources;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

using ArgumentAssert = VelnoLin.Tools.Assertions.ArgumentAssert;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Tools.Extensions.Progress;

namespace VelnoLin.Business.MediaManagement

{
    public sealed partial class MediaManager : IMediaManager, IMediaManagerInternal, IDisposable
    {
        public async Task OnMediaAnatomicRegionChanged(object sender, AnatomicRegionChangedEventArgs e)
        {
            // The lookup runs under its own token, which it ends itself; the finally below ends
            // only taskToken.
            var mediaModel = await GetCachedMediaAsync(e.MediaGuid, GetTaskToken());
            // A second token covers the update itself, and the finally block ends it even when the
            // model is missing and the method returns early.
            var taskToken = GetTaskToken();

            try
            {
                var isModelNotFound = mediaModel is null;

                if (isModelNotFound)
                    return;

                var mediaBaseModel = mediaModel as IMediaBaseModel;
                mediaBaseModel.UpdateAnatomicRegions(e.AnatomicRegion);
            }
            finally
            {
                _operationalTaskToken.EndTask(taskToken);
            }
        }

        /// <summary>
        /// Returns true without a data-service call when the known descriptors already cover this
        /// DTO. Otherwise it asks the data service whether a medium exists whose Guid equals the
        /// DTO's RootNode.
        /// </summary>
        private async Task<bool> MediaTreeExistsAsync(List<IMediaBaseDescriptorDto> allExistingMediaDescriptors, MediaBaseDto mediaBaseDto)
        {
            lock (_refLock)
            {
                if (AreAllDescriptorsInDatabase(allExistingMediaDescriptors, mediaBaseDto))
                    return true;
            }

            // The query runs after the lock is released, because C# does not allow await inside a
            // lock block.
            var existsInDb = await DoForeignCallAsync(
                () => _mediaBaseDataService.DoesMediumExistAsync(new AndQueryList { { "Guid", mediaBaseDto.RootNode, QueryOperator.Eq } }),
                nameof(_mediaBaseDataService.DoesMediumExistAsync));

            return existsInDb;
        }

        public bool NotificationsEnabled { get; set; } = false;

        public async Task UpdateFindingRelatedDataAsync(Guid? taskToken = null)
        {
            // Takes taskToken by ref, and the methods of this class read taskToken.Value right
            // after this call, so it leaves a value there.
            InitializeTaskAndThrowIfCanceled(ref taskToken);

            var progressStateMachine = GetNotificationProgressStateMachine(taskToken);
            progressStateMachine.AdvanceToStep(-1);

            // GetAllMediaAsync returns null when no media are stored; there is nothing to refresh
            // then. It ends taskToken on each of its returns, so the token is not ended again here.
            var models = await GetAllMediaAsync(taskToken);

            if (models is null)
                return;

            foreach (var model in models)
            {
                try
                {
                    // A failing model does not stop the loop. Its error goes to
                    // NotifyIfPopupableException, it is logged with its name and key, and it is
                    // passed to _cachingStrategy.Remove.
                    model.RefreshFindingRelatedData();
                }
                catch (Exception ex)
                {
                    await NotifyIfPopupableException(ex);
                    Logger?.ErrorMultiline(new[] { "Could not load media", model.LogicalName, model.Key.ToString() }, ex);
                    _cachingStrategy.Remove(model);
                }
            }
        }
    }
}
