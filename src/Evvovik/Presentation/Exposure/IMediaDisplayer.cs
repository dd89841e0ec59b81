using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Sidexis.Business.Common.Contracts.Media;

namespace Evvovik.Presentation.Exposure
{
    /// <summary>
    /// Indicates functions that will add the specified <see cref="IMediaBaseModel">media</see>
    /// to the workspace.
    /// </summary>
    public interface IMediaDisplayer
    {
        /// <summary>
        /// Adds the specified media to the workspace.
        /// </summary>
        /// <param name="models">
        /// The models.
        /// </param>
        /// <param name="proposedWorkspaceType">
        /// The proposed workspace type.
        /// </param>
        void AddMediaToWorkspace(IList<Tuple<IMediaBaseModel, Guid>> models, string proposedWorkspaceType = null);

        /// <summary>
        /// Adds the specified media to the workspace.
        /// </summary>
        /// <param name="convertedDdToFenterixData">
        /// a tuple containing the DD file path and a list of tuples containing the UUIDs and FENTERIX file paths of converted media
        /// </param>
        void AddMediaToWorkspace(IList<IConvertedDdToFenterixData> convertedDdToFenterixData);
    }
}
