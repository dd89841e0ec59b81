/*
 * Chooses the WPF data template for a media-frame view model. It tests the item against six
 * view-model interfaces in a fixed order and looks up the matching key in a resource dictionary
 * built from the Generic.xaml theme.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace VelnoLin.Presentation.Scenes3D.Tools
{
    public class MediaFrameTemplateFactory
    {
        private readonly ResourceDictionary _resourceDictionary;

        public MediaFrameTemplateFactory()
        {
            // The dictionary is built once per factory, and every lookup reuses it.
            _resourceDictionary = new ResourceDictionary
            {
                Source = new Uri("/Fenterix;component/VelnoLin.Presentation.Scenes3D/Themes/Generic.xaml", UriKind.Relative)
            };
        }

        /// <summary>
        /// The first matching interface wins, so a view model implementing several gets the
        /// template of the earliest check. A resource that is not a DataTemplate yields null
        /// through the as cast.
        /// </summary>
        public DataTemplate SelectTemplate(object item)
        {
            if (item is IMediaFrameVolSliceViewModel)
                return _resourceDictionary[ThemeKeys.MediaFrame3DSliceViewModelTemplateKey] as DataTemplate;

            if (item is IMediaFrameVolPanoramaViewModel)
                return _resourceDictionary[ThemeKeys.MediaFrameVolumePanoramaViewModelTemplateKey] as DataTemplate;

            if (item is IMediaFrameVol3DViewModel)
                return _resourceDictionary[ThemeKeys.MediaFrame3DViewModelTemplateKey] as DataTemplate;

            if (item is IMediaFrameRasterImageViewModel)
                return _resourceDictionary[ThemeKeys.MediaFrame2DRasterImageViewModelTemplateKey] as DataTemplate;

            if (item is IMediaFrameVolSliceCurvedViewModel)
                return _resourceDictionary[ThemeKeys.MediaFrameVolumeSliceCurvedViewModelTemplateKey] as DataTemplate;

            if (item is IMediaFrameVolThickSliceViewModel)
                return _resourceDictionary[ThemeKeys.MediaFrameVolThickFilmViewModelTemplateKey] as DataTemplate;
            
            // Null is returned for a null item and for any item matching none of the interfaces.
            return null;
        }
    }
}
