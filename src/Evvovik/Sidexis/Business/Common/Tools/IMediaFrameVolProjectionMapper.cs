/*
 * Declares a mapper from one IMediaFrameVolProjection to another, with a separate call to clear
 * stored property values.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    public interface IMediaFrameVolProjectionMapper
    {
        void Map(IMediaFrameVolProjection mediaFrameModelSource, IMediaFrameVolProjection mediaFrameModelDest);
        void ClearStoredPropertyValues();
    }
}
