namespace Evvovik.Business.MediaDisplay
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using Evvovik.Business.MediaDisplay.Contracts;
    using VelnoLin.Tools;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This class represents the ExpandedViewset instance, A Placeholder, or a MediaFrame placed into the LightDesk.
    /// (A Viewset is always placed using a placeholder not a MediaFrame!).
    /// </summary>
    public class LightDeskMediaData : IIdentifyable
    {
        #region IIdentifyable

        /// <inheritdoc/>
        public Guid Guid { get; } = Guid.NewGuid();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets ExpandedViewset data (ScanModel, or imaging2d data).
        /// </summary>
        public IMediaBaseModel Model { get; set; }

        /// <summary>
        /// Gets or sets the Placeholder instance.
        /// </summary>
        public IPlaceholderModel Placeholder { get; set; }

        /// <summary>
        /// Gets or sets the Constraint (like ToothState and Arch) for the Placeholder.
        /// </summary>
        public LayoutConstraint Constraint { get; set; }

        /// <summary>
        /// Gets or sets the MediaFrame instance.
        /// </summary>
        public IMediaFrameModel Frame { get; set; }

        /// <inheritdoc/>
        public IDictionary<string, Object> AdditionalData { get; } = new Dictionary<string, object>();

        #endregion

        #region Methods

        /// <summary>
        /// Check, whether the LightDeskMediaData holds an ExpandedViewset instance.
        /// </summary>
        /// <returns>Whether the LightDeskMediaData holds an ExpandedViewset instance.</returns>
        public bool RepresentsViewset()
        {
            // A viewset is recognised only by Model being an IScanModel; a null Model or any other
            // media model returns false.
            return Model is IScanModel;
        }

        /// <summary>
        /// Check, whether the LightDeskMediaData holds a Placeholder instance.
        /// </summary>
        /// <returns>Whether the LightDeskMediaData holds a Placeholder instance.</returns>
        public bool RepresentsPlaceholder()
        {
            // This only checks Placeholder, so an item can be both a placeholder and a viewset,
            // since viewsets are placed through placeholders; test RepresentsViewset first when
            // both may be set.
            return Placeholder != null;
        }

        #endregion
    }
}
