namespace Evvovik.Business.MediaDisplay
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Infrastructure.Core.Assertions;
    using Evvovik.Business.MediaDisplay.Contracts;
    using VelnoLin.Data.Dto.Viewsets;
    using Rect = System.Windows.Rect;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Holds imaging2d data for a Viewset. 
    /// </summary>
    public class ExpandedViewset
    {
        #region Properties

        /// <summary>
        /// Gets the Guid of the Viewset.
        /// </summary>
        public Guid ViewsetGuid { get; }

        /// <summary>
        /// Gets the ScanModel of the Viewset.
        /// </summary>
        public IScanModel ScanModel { get; }

        /// <summary>
        /// Gets the Rectangle of the Viewset presented in the LightDesk. 
        /// </summary>
        public Rect Roi { get; }

        /// <summary>
        /// Gets ExpandedViewset is build from.
        /// </summary>
        public ViewsetDto Viewset { get; }

        /// <summary>
        /// Gets a IReadOnlyDictionary of imaging2d Media. Key = slice index, Value = IMediaSummaryContainer instance.
        /// </summary>
        public IReadOnlyDictionary<int, IMediaSummaryContainer> Media { get; }

        /// <summary>
        /// Gets a IReadOnlyDictionary of MediaConstraints.A slices index has the same index like the Media.
        /// slices for which no constraint exists have no entry.
        /// </summary>
        public IReadOnlyDictionary<int, LayoutConstraint> MediaConstraints { get; }

        /// <summary>
        /// Gets a IReadOnlyDictionary of Placeholders.
        /// Key = slice index, Value = IPlaceholderModel instance.
        /// </summary>
        public IReadOnlyDictionary<int, IPlaceholderModel> Placeholders { get; }

        /// <summary>
        /// Gets a IReadOnlyDictionary of PlaceholderConstraints.
        /// Key = slice index, Value = LayoutConstraint instance.
        /// </summary>
        public IReadOnlyDictionary<int, LayoutConstraint> PlaceholderConstraints { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpandedViewset"/> class.
        /// </summary>
        /// <param name="viewsetGuid">Guid of the Viewset.</param>
        /// <param name="viewsetDto">Viewset is based on.</param>
        /// <param name="scanModel">ScanModel of the Viewset.</param>
        /// <param name="roi">Rectangle of te Viewset presented withon the LightDesk.</param>
        /// <param name="media">Media of the Viewset. Key = slice index, Value = IMediaSummaryContainer instance</param>
        /// <param name="mediaConstraints">MediaConstraints of the Viewset.
        /// A slices index has the same index like the Media. Slices for which no constraint exists have no entry.
        /// Key = slice index, Value = LayoutConstraint instance.</param>
        /// <param name="placeholders">Placeholders. Key = slice index, Value = IPlaceholderModel instance.</param>
        /// <param name="placeholderConstraints">Placeholder Constraints. Key = slice index, Value = LayoutConstraint instance.</param>
        public ExpandedViewset(
            Guid viewsetGuid,
            ViewsetDto viewsetDto,
            IScanModel scanModel,
            Rect roi,
            IDictionary<int, IMediaSummaryContainer> media,
            IDictionary<int, LayoutConstraint> mediaConstraints,
            IDictionary<int, IPlaceholderModel> placeholders,
            IDictionary<int, LayoutConstraint> placeholderConstraints)
        {
            // The constructor rejects an empty Guid, so every instance carries a real viewset
            // identity; a default Guid fails here instead of later when the viewset is looked up.
            Assertion.IsTrue(Guid.Empty != viewsetGuid, "viewsetGuid");
            Assertion.NotNull(viewsetDto, () => viewsetDto);
            Assertion.NotNull(scanModel, () => scanModel);
            // Rect.Empty has negative infinite size, so comparing against it catches an unset
            // region; a zero-sized Rect at the origin is not Rect.Empty and still passes.
            Assertion.IsTrue(Rect.Empty != roi, "roi");
            // Each of the four dictionaries must be non-null, but empty dictionaries are accepted,
            // so a viewset with no media, constraints or placeholders is valid.
            Assertion.NotNull(media, () => media);
            Assertion.NotNull(mediaConstraints, () => mediaConstraints);
            Assertion.NotNull(placeholders, () => placeholders);
            Assertion.NotNull(placeholderConstraints, () => placeholderConstraints);

            ViewsetGuid = viewsetGuid;
            Viewset = viewsetDto;
            ScanModel = scanModel;
            Roi = roi;
            // The dictionaries are copied, so later changes to the caller's dictionaries do not
            // reach this instance; only the dictionaries are copied, and the containers and models
            // inside them are still shared.
            Media = new Dictionary<int, IMediaSummaryContainer>(media);
            // Constraint keys match Media keys by slice index, but nothing here checks that each
            // key exists in Media; a slice with no constraint has no entry, so callers should use
            // TryGetValue.
            MediaConstraints = new Dictionary<int, LayoutConstraint>(mediaConstraints);
            Placeholders = new Dictionary<int, IPlaceholderModel>(placeholders);
            PlaceholderConstraints = new Dictionary<int, LayoutConstraint>(placeholderConstraints);
        }

        #endregion
    }
}
