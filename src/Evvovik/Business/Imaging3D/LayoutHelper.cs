/*
 * Switches a 3D imaging screen to another layout mode by having a provider build new media frames
 * and then carrying state over from the old frames. The overload that takes a volume starts with
 * no old frames. The overload that takes a source layout first records each of its frames by frame
 * type, then uses the volume of the first frame whose media root is a volume. SwapLayout copies
 * brightness, contrast and gamma, moves the focus point, and maps saved frames onto new frames of
 * the same type. Dispose empties the saved frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Tools;

namespace Evvovik.Business.Imaging3D
{
      
    public class LayoutHelper : IDisposable
    {
        /// <summary>
        /// Used only in SwapLayout; both the saved frame and the destination frame are cast to
        /// IMediaFrameVolProjection, so a frame of another type throws InvalidCastException.
        /// </summary>
        private readonly IMediaFrameVolProjectionMapper _frameMapper;
        private readonly IImaging3DLayoutProviderFactory _layoutFactory;
        private readonly Imaging3DLayoutSettingsProvider _layoutSettingsProvider;
        /// <summary>
        /// Keyed by frame type, so a later frame of the same type replaces an earlier one. Entries
        /// outlive a single swap, so a frame type missing from the current layout can still be
        /// restored from an older one.
        /// </summary>
        private readonly Dictionary<MFType, IMediaFrameModel> _savedFrames;
        
        public LayoutHelper(IImaging3DLayoutProviderFactory layoutFactory, IMediaFrameVolProjectionMapper frameMapper)
        {
            _layoutFactory = layoutFactory;
            _frameMapper = frameMapper;
            // Each helper owns its own settings provider instance, which SyncLayoutSettings writes
            // to and reads from on every swap.
            _layoutSettingsProvider = new Imaging3DLayoutSettingsProvider();
            _savedFrames = new Dictionary<MFType, IMediaFrameModel>();
        }

        /// <summary>
        /// Delegates to the factory; the provider returned here is separate from the one SwapLayout
        /// creates.
        /// </summary>
        public IImaging3DLayoutProvider<IImaging3DLayout> CreateLayoutProvider(Imaging3DLayoutModus modus)
        {
            return _layoutFactory.Create(modus);
        }
      
        public IImaging3DLayout UpdateLayout(Imaging3DLayoutModus modus, IVolumeModel volume)
        {
            // With an empty old-frame list, position guides are initialised as on and no focus
            // point is moved, but frames saved by earlier calls are still mapped.
            return SwapLayout(new List<IMediaFrameModel>(), modus, volume);
        }

        public IImaging3DLayout UpdateLayout(IImaging3DLayout sourceLayout, Imaging3DLayoutModus modus)
        {
            // Frames are recorded before the swap so that SwapLayout can map them onto the new
            // frames.
            sourceLayout.MediaFrames.ForEach(mf => _savedFrames[mf.GetMFType()] = mf);
            // First throws InvalidOperationException if no frame of the source layout has a volume
            // as its media root.
            var sourceVolume = sourceLayout.MediaFrames.Select(mf => mf.MediaRoot).OfType<IVolumeModel>().First();
            var sourceFrames = sourceLayout.MediaFrames.ToList();
            return SwapLayout(sourceFrames, modus, sourceVolume);
        }
        
        private IImaging3DLayout SwapLayout(IList<IMediaFrameModel> oldMediaFrames, Imaging3DLayoutModus modus, IVolumeModel volumeToUse)
        {
            var provider = _layoutFactory.Create(modus);
            // Provider.Create must run before provider.Layout is read further down, because the
            // layout exposes the frames that Create builds.
            var targetFrames = provider.Create(volumeToUse).ToList();
            // Settings are synchronised before the focus point is moved and before the saved
            // frames are mapped.
            SyncLayoutSettings(oldMediaFrames, targetFrames);

            var focusPointAwareSourceFrames = oldMediaFrames.OfType<IMediaFrameVolSliceModel>().ToList();
            var focusPointAwareTargetFrames = targetFrames.OfType<IMediaFrameVolSliceModel>().ToList();
            // The focus point is copied only when both sides have a slice frame; otherwise the
            // target keeps the position its provider gave it.
            if (focusPointAwareSourceFrames.Any() && focusPointAwareTargetFrames.Any())
            {
                // Only the first slice frame on each side is used; for an MPR source that is the
                // axial frame.
                var sourceFocusPoint = focusPointAwareSourceFrames.First().FocusPoint.Position;
                focusPointAwareTargetFrames.First().SetPosition(sourceFocusPoint);
            }

            var layout = provider.Layout;
            layout.MediaFrames.ForEach(destFrame =>
            {
                // A destination whose frame type was never saved keeps what its provider created.
                if (!_savedFrames.TryGetValue(destFrame.GetMFType(), out var sourceFrame))
                {
                    return;
                }
                _frameMapper.Map((IMediaFrameVolProjection)sourceFrame, (IMediaFrameVolProjection)destFrame);
            });
            return layout;
        }

        private void SyncLayoutSettings(IList<IMediaFrameModel> oldMediaFrameModels, IList<IMediaFrameModel> newMediaFrameModels)
        {
            // Brightness, contrast and gamma are stored per old frame so that the new frames can
            // read them back.
            oldMediaFrameModels.ForEach(i =>
            {
                _layoutSettingsProvider.StoreSetting(i, x => x.Brightness);
                _layoutSettingsProvider.StoreSetting(i, x => x.Contrast);
                _layoutSettingsProvider.StoreSetting(i, x => x.Gamma);
            });

            // An empty old list yields true, so a first layout starts with position guides on;
            // otherwise the old frames decide.
            var areTheAnnotationsOn = oldMediaFrameModels.IsNullOrEmpty() || oldMediaFrameModels.ArePositionGuidesActivated();

            newMediaFrameModels.ForEach(i =>
            {
                i.Brightness = _layoutSettingsProvider.GetSetting(i, x => x.Brightness);
                i.Contrast = _layoutSettingsProvider.GetSetting(i, x => x.Contrast);
                i.Gamma = _layoutSettingsProvider.GetSetting(i, x => x.Gamma);
            });

            // Runs after the image settings have been applied to every new frame.
            newMediaFrameModels.InitializePositionGuides(areTheAnnotationsOn);
        }
        
        public void Dispose()
        {
            // Only the saved frames are released; the factory and the mapper are left untouched.
            _savedFrames.Clear();
        }
    }
}
