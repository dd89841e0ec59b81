/*
 * A render request that pairs its input data with a task callback carrying that data and producing
 * the rendered bitmap.
 */
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Callbacks.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering
{
    public interface IOffscreenRenderRequest : IRequest
    {
        TaskCallback<OffscreenRenderRequestData, BitmapSource> Callback { get; }
        OffscreenRenderRequestData Data { get; }
    }
}
