/*
 * Supplies ComponentResourceKey values that name a template selector and data templates in theme
 * resources, all scoped to the ThemeKeys type. Each property creates a new key on every read.
 * ComponentResourceKey compares by type and resource id, so these fresh instances still match the
 * dictionary entries declared with the same pair.
 */
using System.Windows;

namespace VelnoLin.Presentation.Scenes3D
{
  public abstract class ThemeKeys
  {
    /// <summary>
    /// Unlike the template ids, this id carries a prefix, so resource declarations must repeat the
    /// whole string exactly.
    /// </summary>
    public static ComponentResourceKey MediaFrameTemplateSelectorKey
    => new ComponentResourceKey(typeof(ThemeKeys), "Fenterix_MediaFrameTemplateSelector");

    public static ComponentResourceKey MediaFrame2DRasterImageViewModelTemplateKey
      => new ComponentResourceKey(typeof(ThemeKeys), "MediaFrame2DRasterImageViewModelTemplate");


    public static ComponentResourceKey MediaFrameVolumeSliceCurvedViewModelTemplateKey
      => new ComponentResourceKey(typeof(ThemeKeys), "MediaFrameVolumeSliceCurvedViewModelTemplate");

    public static ComponentResourceKey MediaFrame3DViewModelTemplateKey
      => new ComponentResourceKey(typeof(ThemeKeys), "MediaFrame3DViewModelTemplate");

    public static ComponentResourceKey MediaFrame3DSliceViewModelTemplateKey
      => new ComponentResourceKey(typeof(ThemeKeys), "MediaFrame3DSliceViewModelTemplate");



    public static ComponentResourceKey MediaFrameVolumePanoramaViewModelTemplateKey
      => new ComponentResourceKey(typeof(ThemeKeys), "MediaFrameVolumePanoramaViewModelTemplate");

    public static ComponentResourceKey MediaFrameVolThickFilmViewModelTemplateKey
  => new ComponentResourceKey(typeof(ThemeKeys), "MediaFrameVolThickFilmViewModelTemplate");


  }
}
