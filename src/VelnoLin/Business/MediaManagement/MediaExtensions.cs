/*
 * Reports how media of a category can be loaded from the container. A model registered under the
 * category's enum name wins, then one registered under the descriptor's logical name; otherwise
 * the media is not loadable.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement
{
    /// @cond PRIVATE
    internal static class MediaExtensions
    {
        public static MediaLoadableInfo IsMediaLoadable(
            this IFenterixContainer container, 
            MediaCategory mediaCategory, 
            string descriptorLogicalName)
        {
            var categoryLogicalName = Enum.GetName(typeof(MediaCategory), mediaCategory);

            // This is checked first, so a category registration takes precedence even when the
            // descriptor name is also registered.
            if (container.IsTypeRegistered<IMediaBaseModel>(categoryLogicalName))
                return MediaLoadableInfo.ByCategory;

            return container.IsTypeRegistered<IMediaBaseModel>(descriptorLogicalName) ? MediaLoadableInfo.ByLogicalName : MediaLoadableInfo.NotLoadable;
        }
    }
    /// @endcond
}
