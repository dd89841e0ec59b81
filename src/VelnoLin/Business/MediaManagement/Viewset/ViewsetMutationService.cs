/*
 * Applies an edited viewset layout to a viewset scan. It validates the incoming viewboxes,
 * restores or deletes the scan depending on whether any viewbox still holds an image, and
 * optionally rewrites the anatomic regions of images whose positions changed. It then moves image
 * orders into and out of the viewset's order tree. UpdateViewset drives that sequence and saves
 * the new metadata last, after the order changes. DeleteViewsetInstance handles a viewset with no
 * images by giving the scan a fresh order and removing its metadata.
 */
namespace VelnoLin.Business.MediaManagement.Viewset
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Contracts;
    using Contracts.MediaBase;
    using Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
    using Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using Contracts.Viewset;
    using Data.Dto.Viewsets;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using MediaBase;
    using Model.Contracts;
    using Model.Contracts.Locking;
    using OrderManagement.Contracts;
    using Tools;
    using Tools.Order;
    using Tools.Types;
    using OrderExecutionMode = VelnoLin.Tools.Order.OrderExecutionMode;

    public class ViewsetMutationService : IViewsetMutationService
    {
        private readonly IMediaManager _mediaManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IOrderManager _orderManager;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly IViewsetHandlingHelper _viewsetHandlingHelper;
        private readonly ILogger _logger;

        public ViewsetMutationService(IMediaManager mediaManager, IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            IOrderManager orderManager, IViewsetRepository viewsetRepository, IViewsetHandlingHelper viewsetHandlingHelper, ILoggerService loggerService)
        {
            _mediaManager = mediaManager;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _orderManager = orderManager;
            _viewsetRepository = viewsetRepository;
            _viewsetHandlingHelper = viewsetHandlingHelper;
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// Old and new viewboxes are compared by image guid, not by position. An image present in
        /// both layouts is neither detached nor attached, and its new position reaches storage only
        /// through SaveMetadata. Empty slots (empty guid) are dropped by GetNonEmptyViewboxes
        /// before the comparison.
        /// </summary>
        public void UpdateViewset(IScanModel viewsetScan, ViewsetDto newViewsetDto, bool adaptAnatomicRegionsOfSwappedImages)
        {
            // Validation runs before anything else in this method, so a layout rejected here
            // leaves the scan, the orders and the metadata as they were.
            AssertStaticViewsetUpdatePreconditions(newViewsetDto.ViewBoxes, viewsetScan.RootNode.Patient.Guid);

            var alreadyExecutedViewsetDto = _viewsetRepository.LoadMetadata(viewsetScan);
            var oldViewboxes = GetNonEmptyViewboxes(alreadyExecutedViewsetDto);
            var newViewboxes = GetNonEmptyViewboxes(newViewsetDto);

            // A deleted scan that gets an image back is restored, and a live scan left with no
            // images is deleted. The first branch needs a non-empty list and the second an empty
            // one, so at most one of them runs per call. A lock failure in either is logged and
            // the update carries on.
            if (viewsetScan.IsDeleted && newViewboxes.Any())
            {
                AutomaticallyRestoreOrDeleteViewset(viewsetScan, true);
            }

            if (!viewsetScan.IsDeleted && !newViewboxes.Any())
            {
                AutomaticallyRestoreOrDeleteViewset(viewsetScan, false);
            }

            // This receives the raw ViewBoxes lists, empty slots included, and filters them
            // itself. Its changes go to the media models, not to the viewset metadata.
            if (adaptAnatomicRegionsOfSwappedImages)
            {
                AdaptAnatomicRegionsForSwappedImages(alreadyExecutedViewsetDto.ViewBoxes, newViewsetDto.ViewBoxes);
            }

            // Removed images are those in the old set whose guid is absent from the new set, and
            // new images are the reverse. An image therefore lands in at most one of the two
            // lists.
            DetachRemovedViewboxImagex(newViewboxes, oldViewboxes);
            AttachNewViewboxImages(viewsetScan, newViewboxes, oldViewboxes);

            // Metadata is written last, so if any earlier step throws, the stored viewset still
            // shows the previous layout.
            _viewsetRepository.SaveMetadata(viewsetScan, newViewsetDto);
        }

        /// <summary>
        /// Restores or deletes through the concrete ScanModel. A LockException, whether thrown
        /// directly or found anywhere in the inner-exception chain, is logged and swallowed so the
        /// caller continues. Any other exception is logged and rethrown with its original stack.
        /// </summary>
        private void AutomaticallyRestoreOrDeleteViewset(IScanModel viewsetScan, bool performRestore)
        {
            try
            {
                if (performRestore)
                {
                    ((ScanModel)viewsetScan).Restore();
                }
                else
                {
                    ((ScanModel)viewsetScan).Delete();
                }
            }
            catch (Exception ex)
            {
                const string errorMessage = "A lock exception occurred upon automatically ";

                if (ex is LockException lockException)
                {
                    _logger.Error(errorMessage + (performRestore ? "restoring" : "deleting") + " a viewset scan model.", lockException);

                    return;
                }

                // Walks the InnerException chain. For a wrapped lock exception, both the outer
                // exception and the lock exception found are logged.
                Exception tmp = ex;

                while (tmp != null)
                {
                    if (tmp is LockException innerLockException)
                    {
                        _logger.Error(
                            "An error occurred upon automatically " + (performRestore ? "restoring" : "deleting") + " a viewset scan model with a lock exception as some inner exception.",
                            ex);
                        _logger.Error(errorMessage + (performRestore ? "restoring" : "deleting") + " a viewset scan model.", innerLockException);

                        return;
                    }

                    tmp = tmp.InnerException;
                }

                _logger.Error("An error occurred upon automatically " + (performRestore ? "restoring" : "deleting") + " a viewset scan model.", ex);

                throw;
            }
        }

        private void AdaptAnatomicRegionsForSwappedImages(IReadOnlyCollection<ViewBoxDto> oldViewboxes, IReadOnlyCollection<ViewBoxDto> newViewboxes)
        {
            // Keeps only images that appear in both layouts and whose position changed, each with
            // its media model loaded. SingleOrDefault throws if the old layout holds the same
            // image guid in two viewboxes.
            var movedViewboxes = newViewboxes
                .Where(viewBoxDto => viewBoxDto.AssociatedImageGuid != Guid.Empty)
                .Select(viewBoxDto => new ViewboxContainer { NewViewbox = viewBoxDto, OldViewbox = oldViewboxes.SingleOrDefault(boxDto => boxDto.AssociatedImageGuid == viewBoxDto.AssociatedImageGuid) })
                .Where(viewboxContainer => viewboxContainer.OldViewbox != null)
                .Select(viewboxContainer => new ViewBoxMediaContainer { NewViewbox = viewboxContainer.NewViewbox, Media = _mediaManager.GetMediaModel<IMediaBaseModel>(viewboxContainer.NewViewbox.AssociatedImageGuid), OldViewbox = viewboxContainer.OldViewbox })
                .Where(viewBoxMediaContainer => viewBoxMediaContainer.NewViewbox.OrderPosition != viewBoxMediaContainer.OldViewbox.OrderPosition)
                .ToList();

            // Other is the moved image that took exactly the reverse path. Example: image A moves
            // from 1 to 2 and image B from 2 to 1, so A's Other is B and B's Other is A. In a
            // three-way rotation (1 to 2, 2 to 3, 3 to 1) no entry has a reverse partner, so every
            // Other is null.
            var viewboxPairs = movedViewboxes
                .Select(viewBoxMediaContainer => new ViewboxPairContainer
                {
                    Me = viewBoxMediaContainer,
                    Other = movedViewboxes.SingleOrDefault(boxMediaContainer => boxMediaContainer.NewViewbox.OrderPosition == viewBoxMediaContainer.OldViewbox.OrderPosition
                                                                                && boxMediaContainer.OldViewbox.OrderPosition == viewBoxMediaContainer.NewViewbox.OrderPosition)
                })
                .ToList();

            // Both halves of a swap appear in viewboxPairs, each naming the other, so only the half
            // whose image moved to a higher position is kept. The last filter only
            // rewrites regions that still match the old viewbox labels, so a region that was
            // edited by hand is kept.
            var undoneAnatomicRegionsForSwappedImages = viewboxPairs
                .Where(viewboxPairContainer => viewboxPairContainer.Other != null)
                .Where(viewboxPairContainer => viewboxPairContainer.Me.OldViewbox.OrderPosition < viewboxPairContainer.Me.NewViewbox.OrderPosition)
                .Where(viewboxPairContainer => viewboxPairContainer.Me.Media.ClassicRegions.ToFdiCsv() == viewboxPairContainer.Me.OldViewbox.AnatomicRegion && viewboxPairContainer.Other.Media.ClassicRegions.ToFdiCsv() == viewboxPairContainer.Other.OldViewbox.AnatomicRegion)
                .ToList();

            // In the A/B example only A's entry (1 < 2) passes, and both media get the region of
            // their new viewbox, each written once.
            foreach (ViewboxPairContainer undonePairContainer in undoneAnatomicRegionsForSwappedImages)
            {
                UpdateAnatomicRegions(undonePairContainer.Me.Media, undonePairContainer.Me.NewViewbox.AnatomicRegion);
                UpdateAnatomicRegions(undonePairContainer.Other.Media, undonePairContainer.Other.NewViewbox.AnatomicRegion);
            }

            // Moves without a reverse partner are handled one image at a time, again only when the
            // media's regions still match the old viewbox label. A swap whose regions were edited
            // by hand is left out here as well, because its Other is set.
            var viewboxContainers = viewboxPairs
                .Where(viewboxPairContainer => viewboxPairContainer.Other == null)
                .Select(viewboxPairContainer => viewboxPairContainer.Me)
                .Where(viewBoxMediaContainer => viewBoxMediaContainer.Media.ClassicRegions.ToFdiCsv() == viewBoxMediaContainer.OldViewbox.AnatomicRegion)
                .ToList();

            foreach (ViewBoxMediaContainer viewboxContainer in viewboxContainers)
            {
                UpdateAnatomicRegions(viewboxContainer.Media, viewboxContainer.NewViewbox.AnatomicRegion);
            }
        }

        /// <summary>
        /// Parses the region string through ClassicRegionCollection.SafeDeserialize, assigns the
        /// result to the media and persists it with Update. Both arguments are cast, so callers
        /// must pass an IMediaBaseModel and a string.
        /// </summary>
        private static void UpdateAnatomicRegions(object mediaBaseModel, object myRegions)
        {
            ((IMediaBaseModel)mediaBaseModel).ClassicRegions = ClassicRegionCollection.SafeDeserialize((string)myRegions);
            ((IMediaBaseModel)mediaBaseModel).Update();
        }

        /// <summary>
        /// Only a viewset that has metadata and no image in any viewbox can be deleted. Without
        /// metadata the call does nothing.
        /// </summary>
        public void DeleteViewsetInstance(IScanModel viewsetScan)
        {
            if (!_viewsetRepository.HasMetadata(viewsetScan))
            {
                return;
            }

            // This check runs before the new order is saved and the scan updated, so nothing has
            // changed when the exception is thrown.
            if (_viewsetRepository.LoadMetadata(viewsetScan).ViewBoxes.Any(viewBoxDto => viewBoxDto.AssociatedImageGuid != Guid.Empty))
            {
                throw new Exception("Cannot delete a viewset instance that has already images related.");
            }

            IOrderModel viewsetOrder = viewsetScan.TryGetOrderFromTree();
            // A new EndSnapshot order is created for the same patient and media type as the
            // current viewset order. The patient snapshot then gets the pregnancy fields copied
            // from the old order's patient.
            IOrderModel newOrder = _orderManager.CreateOrderModel(viewsetScan.RootNode.Patient, viewsetOrder.OrderMediaType, OrderExecutionMode.EndSnapshot);

            var patientSnapshot = newOrder.Patient;
            var originalPatient = viewsetOrder.Patient;

            patientSnapshot.IsPatientPregnant = originalPatient.IsPatientPregnant;
            patientSnapshot.WeekOfPregnancy = originalPatient.WeekOfPregnancy;

            newOrder.Patient = patientSnapshot;
            // The new order's creation stamp is set one year before the viewset order's stamp.
            newOrder.CreationTimeStamp = viewsetOrder.CreationTimeStamp.AddYears(-1);

            _orderManager.SaveOrder(newOrder);
            ((INewMediaBaseModel)viewsetScan).SetOrder(newOrder);
            viewsetScan.Update();

            // Metadata is removed only after the new order is saved and the scan updated with it.
            _viewsetRepository.DeleteMetadata(viewsetScan);
        }

        /// <summary>
        /// Public, so a layout can be checked without applying it. For each viewbox with an image,
        /// this builds every summary container for that image. Empty viewboxes take part only in
        /// the numbering check.
        /// </summary>
        public void AssertStaticViewsetUpdatePreconditions(IReadOnlyCollection<ViewBoxDto> viewboxes, Guid patientGuid)
        {
            var viewboxContainers = viewboxes
                .Where(viewBoxDto => viewBoxDto.AssociatedImageGuid != Guid.Empty)
                .Select(viewBoxDto => new ViewboxPossibleContainersPair { Viewbox = viewBoxDto, AllPossibleContainersOfViewbox = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(viewBoxDto.AssociatedImageGuid), false).ToList() })
                .ToList();

            AssertCorrectNumberingOfOrderPositions(viewboxes);
            AssertAllViewboxImageGuidsAreRasterImages(viewboxContainers.Select(viewboxPossibleContainersPair => new ViewBoxMediaSummaryContainerPair(viewboxPossibleContainersPair.Viewbox, viewboxPossibleContainersPair.AllPossibleContainersOfViewbox)).ToList());
            // Single here relies on the raster check just above, which throws unless each image
            // yields exactly one container. The Select is lazy and runs only after that check has
            // passed.
            AssertAllImagesAreRelatedToTheSamePatient(viewboxContainers.Select(viewboxPossibleContainersPair => viewboxPossibleContainersPair.AllPossibleContainersOfViewbox.Single()), patientGuid);
        }

        /// <summary>
        /// Positions must be distinct, and none may exceed the number of viewboxes. With three
        /// viewboxes, positions 1, 2, 3 pass, 1, 1, 2 fail the first check, and 1, 2, 5 fail the
        /// second.
        /// </summary>
        private static void AssertCorrectNumberingOfOrderPositions(IReadOnlyCollection<ViewBoxDto> viewboxes)
        {
            if (viewboxes.GroupBy(viewBox => viewBox.OrderPosition).Any(group => group.Count() > 1))
            {
                throw new Exception("The orderPosition of viewboxes must be unique.");
            }

            if (viewboxes.Max(viewBoxDto => viewBoxDto.OrderPosition) > viewboxes.Count)
            {
                throw new Exception("The orderPosition must not exceed the overall viewbox count.");
            }
        }

        /// <summary>
        /// For each image dropped from the layout, the parent link of its order is cleared and
        /// saved. The viewbox DTO is then detached from that order's metadata.
        /// </summary>
        private void DetachRemovedViewboxImagex(IEnumerable<ViewBoxDto> newImages, IEnumerable<ViewBoxDto> oldImages)
        {
            var removedMedia = oldImages
                .Where(viewBoxDto => newImages.All(boxDto => viewBoxDto.AssociatedImageGuid != boxDto.AssociatedImageGuid))
                .Select(viewBoxDto => new MediaBaseModelViewboxPair { Viewbox = viewBoxDto, MediaBaseModel = _mediaManager.GetMediaModel<IMediaBaseModel>(viewBoxDto.AssociatedImageGuid) })
                .ToList();

            foreach (MediaBaseModelViewboxPair modelViewboxPair in removedMedia)
            {
                IOrderModel parentMediaOrder = modelViewboxPair.MediaBaseModel.TryGetOrderFromTree();

                parentMediaOrder.Parent = null;

                _orderManager.SaveOrder(parentMediaOrder);
                _viewsetRepository.DetachViewBoxDtoAsMetadata(parentMediaOrder, modelViewboxPair.Viewbox);
            }
        }

        /// <summary>
        /// Links each image that is new to the layout into the viewset's order tree. The viewset
        /// order is fetched again on every iteration.
        /// </summary>
        private void AttachNewViewboxImages(IScanModel viewsetScan, IEnumerable<ViewBoxDto> newImages, IEnumerable<ViewBoxDto> oldImages)
        {
            var newMedia = newImages
                .Where(viewBoxDto => oldImages.All(boxDto => viewBoxDto.AssociatedImageGuid != boxDto.AssociatedImageGuid))
                .Select(viewBoxDto => new MediaBaseRootViewboxPair { MediaBaseRoot = _mediaManager.GetMediaModel<IMediaBaseModel>(viewBoxDto.AssociatedImageGuid).RootNode, Viewbox = viewBoxDto })
                .ToList();

            foreach (MediaBaseRootViewboxPair modelViewboxPair in newMedia)
            {
                IOrderModel parentNewMediaOrder = modelViewboxPair.MediaBaseRoot.TryGetOrderFromTree();
                IOrderModel parentViewsetOrder = viewsetScan.TryGetOrderFromTree();

                // Media that already belongs to some other order is re-parented under the
                // viewset's order and saved. In that case no new order is made and no viewbox
                // metadata is attached.
                if (parentNewMediaOrder != null && parentNewMediaOrder.Guid != parentViewsetOrder?.Guid)
                {
                    parentNewMediaOrder.Parent = parentViewsetOrder?.Guid;

                    _orderManager.SaveOrder(parentNewMediaOrder);

                    continue;
                }

                // Otherwise (the media has no order, or its order is the viewset's own), a new
                // viewbox order is created under the viewset order, named with the media's logical
                // name and given no anatomic regions. It is then set on the media root, and the
                // viewbox DTO is attached to it as metadata.
                IOrderModel newOrderModel = _viewsetHandlingHelper.CreateViewboxOrder(parentViewsetOrder, modelViewboxPair.MediaBaseRoot.MediaDescriptor.LogicalName, Enumerable.Empty<IAnatomicRegion>(), viewsetScan.RootNode.Patient);
                newOrderModel.Parent = parentViewsetOrder.Guid;

                _orderManager.SaveOrder(newOrderModel);

                ((INewMediaBaseModel)modelViewboxPair.MediaBaseRoot).SetOrder(newOrderModel);
                modelViewboxPair.MediaBaseRoot.Update();

                _viewsetRepository.AttachViewBoxDtoAsMetadata(newOrderModel, modelViewboxPair.Viewbox);
            }
        }

        /// <summary>
        /// The parameter is typed object but cast to ViewsetDto. A null ViewBoxes yields an empty
        /// list rather than null.
        /// </summary>
        private static List<ViewBoxDto> GetNonEmptyViewboxes(object viewset)
        {
            return ((ViewsetDto)viewset).ViewBoxes?.Where(viewBoxDto => viewBoxDto.AssociatedImageGuid != Guid.Empty).ToList()
                   ?? new List<ViewBoxDto>();
        }

        /// <summary>
        /// Every image must resolve to exactly one container, that container must be an
        /// IRasterImageContainer, and its raster image guid must equal the viewbox's guid. An empty
        /// input passes both checks, since All is true on an empty sequence.
        /// </summary>
        private static void AssertAllViewboxImageGuidsAreRasterImages(IReadOnlyCollection<ViewBoxMediaSummaryContainerPair> viewboxMedia)
        {
            bool hasContainerMultipleContainers = viewboxMedia
                .Select(viewboxMediaSummaryContainerPair => viewboxMediaSummaryContainerPair.AllPossibleContainersOfViewbox)
                .All(mediaSummaryContainers => mediaSummaryContainers.Count == 1 && mediaSummaryContainers.Single() is IRasterImageContainer);

            if (!hasContainerMultipleContainers)
            {
                throw new Exception("All given viewboxes have to be raster images.");
            }

            var allMediaContainerGuids = viewboxMedia
                .Select(viewBoxMediaSummaryContainerPair => new ViewboxRasterImageContainerPair
                {
                    Viewbox = viewBoxMediaSummaryContainerPair.Viewbox,
                    RasterImageContainer = viewBoxMediaSummaryContainerPair.AllPossibleContainersOfViewbox.Cast<IRasterImageContainer>().Single()
                })
                .All(viewboxMediaPair => viewboxMediaPair.Viewbox.AssociatedImageGuid == viewboxMediaPair.RasterImageContainer.RasterImage.Guid);

            if (!allMediaContainerGuids)
            {
                throw new Exception("All given viewboxes have to be raster images.");
            }
        }

        /// <summary>
        /// A container with no patient guid counts as a mismatch, so such an image is rejected as
        /// well.
        /// </summary>
        private static void AssertAllImagesAreRelatedToTheSamePatient(IEnumerable<IMediaSummaryContainer> viewboxMedia, Guid patientGuid)
        {
            bool differentPatientGuidExists = viewboxMedia
                .Any(mediaSummaryContainer =>
                {
                    Guid? mediaPatientGuid = mediaSummaryContainer.Info.PatientGuid;

                    return !mediaPatientGuid.HasValue || mediaPatientGuid.Value != patientGuid;
                });

            if (differentPatientGuidExists)
            {
                throw new Exception("All given viewboxes must be related to the same patient.");
            }
        }
    }
}
