/*
 * Declares an assembly-internal collection contract whose only operation adds a media frame model,
 * with no reading or removal.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    #region interface IMediaBaseModelCollection

    interface IMediaBaseModelCollection
    {
        void Add(IMediaFrameModel mediaFrameModel);
    }

    #endregion interface IMediaBaseModelCollection
}
