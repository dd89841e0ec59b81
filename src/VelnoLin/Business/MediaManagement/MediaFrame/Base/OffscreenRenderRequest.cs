/*
 * Bundles the data for an offscreen render with the task callback that yields its BitmapSource,
 * holding both read-only so the pair travels together to whatever performs the render.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Callbacks.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
   public sealed class OffscreenRenderRequest : IOffscreenRenderRequest
   {
      private readonly OffscreenRenderRequestData _data;
      private readonly TaskCallback<OffscreenRenderRequestData, System.Windows.Media.Imaging.BitmapSource> _callback;

      /// <summary>
      /// Both arguments are stored as given; null is not rejected here.
      /// </summary>
      public OffscreenRenderRequest(OffscreenRenderRequestData data, TaskCallback<OffscreenRenderRequestData, System.Windows.Media.Imaging.BitmapSource> callback)
      {
         _data = data;
         _callback = callback;
      }

      public TaskCallback<OffscreenRenderRequestData, System.Windows.Media.Imaging.BitmapSource> Callback => _callback;

      public OffscreenRenderRequestData Data => _data;
   }
}
