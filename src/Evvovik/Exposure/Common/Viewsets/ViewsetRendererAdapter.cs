/*
 * Exposes a viewset renderer through the IRenderer interface for one fixed viewset DTO.
 */
using System.Windows;
using System.Windows.Media.Imaging;

using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Tools.Extensions.Rendering.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Exposure.Common.Viewsets
{
	internal class ViewsetRendererAdapter : IRenderer
	{
		private readonly IViewsetRenderer _viewsetRenderer;
		private readonly ViewsetDto _viewsetDto;

		public ViewsetRendererAdapter(IViewsetRenderer viewsetRenderer, ViewsetDto viewsetDto)
		{
			_viewsetRenderer = viewsetRenderer;
			_viewsetDto = viewsetDto;
		}
	
		public BitmapSource Render(System.Windows.Size limitSize)
		{
			// Only the width of the limit is passed to the renderer, and the height is not used.
			return _viewsetRenderer.Render(_viewsetDto, limitSize.Width);
		}

		/// <summary>
		/// Holds nothing of its own to release.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
