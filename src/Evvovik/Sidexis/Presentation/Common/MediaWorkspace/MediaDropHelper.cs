/*
 * Checks and unpacks media dropped through WPF drag-and-drop under the "ImageData" format. The
 * payload may be summary containers or base models. Base models are turned into containers through
 * IMediaBaseModelToSummaryHelper, and any it cannot map are left out. CanExecute and Execute share
 * this resolution and reject the whole drop if any container is marked outsourced. Both then hand
 * the list to a caller-supplied handler, Execute doing so on a background task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Tasks;


namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public class MediaDropHelper
    {
        private readonly IMediaBaseModelToSummaryHelper _baseModelToSummaryHelper;

        public MediaDropHelper(IMediaBaseModelToSummaryHelper baseModelToSummaryHelper)
        {
            _baseModelToSummaryHelper = baseModelToSummaryHelper;
        }

        /// <summary>
        /// A type test only, with no resolution or outsourced check, so it can be true where
        /// CanExecute returns false.
        /// </summary>
        public bool ContainedDataIsCompatible(DragEventArgs args)
        {
            return args.Data.GetData("ImageData") is IEnumerable<IMediaSummaryContainer>
                   || args.Data.GetData("ImageData") is IEnumerable<IMediaBaseModel>;
        }

        public bool CanExecute(DragEventArgs args, Func<IEnumerable<IMediaSummaryContainer>, bool> canExecuteHandler)
        {
            if (!args.Data.GetDataPresent("ImageData"))
            {
                return false;
            }
            var resolvedSummaries = args.Data.GetData("ImageData") as IEnumerable<IMediaSummaryContainer>;
            if (resolvedSummaries == null)
            {
                var unresolvedRepresentatives = args.Data.GetData("ImageData") as IEnumerable<IMediaBaseModel>;
                if (unresolvedRepresentatives == null)
                {
                    return false;
                }
                // Deferred query; the lookups run only when the sequence is materialised below.
                resolvedSummaries = unresolvedRepresentatives
                    .Select(it => _baseModelToSummaryHelper.GetMediaContainerForRepresentative(it))
                    .Where(s => s != null);
            }

            // Materialised once so the outsourced check and the handler see the same containers;
            // an empty list passes the check and still reaches the handler.
            var list = resolvedSummaries.ToList();
            if (list.Any(it => it.Info.IsOutsourced))
            {
                return false;
            }

            return canExecuteHandler(list);
        }

        public void Execute(DragEventArgs args, Action<IEnumerable<IMediaSummaryContainer>> dropOkHandler)
        {
            if (!args.Data.GetDataPresent("ImageData"))
            {
                return;
            }
            var resolvedSummaries = args.Data.GetData("ImageData") as IEnumerable<IMediaSummaryContainer>;
            if (resolvedSummaries == null)
            {
                var unresolvedRepresentatives = args.Data.GetData("ImageData") as IEnumerable<IMediaBaseModel>;
                if (unresolvedRepresentatives == null)
                {
                    return;
                }
                resolvedSummaries = unresolvedRepresentatives
                    .Select(it => _baseModelToSummaryHelper.GetMediaContainerForRepresentative(it))
                    .Where(s => s != null);
            }
            var dropDataList = resolvedSummaries.ToList();
            if (dropDataList.Any(it => it.Info.IsOutsourced))
            {
                return;
            }
            // Scheduled on a below-normal priority scheduler with no cancellation; Execute returns
            // without waiting for the handler to finish.
            Task.Factory.StartNew(() => dropOkHandler(dropDataList), CancellationToken.None,
                TaskCreationOptions.None, CustomTaskSchedulers.BelowNormalPriorityScheduler);
        }
    }
}
