/*
 * Renders a ViewsetDto into a WPF BitmapSource. The overloads add icon and preview switches, a
 * desired width, or both.
 */
using System.Windows.Media.Imaging;
using VelnoLin.Data.Dto.Viewsets;

namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public interface IViewsetRenderer
    {
        BitmapSource Render(ViewsetDto viewsetDto);
        BitmapSource Render(ViewsetDto viewsetDto, bool renderIcon, bool renderPreview);
        BitmapSource Render(ViewsetDto viewsetDto, double desiredWidth);
        BitmapSource Render(ViewsetDto viewsetDto, bool renderIcon, bool renderPreview, double desiredWidth);
    }
}
