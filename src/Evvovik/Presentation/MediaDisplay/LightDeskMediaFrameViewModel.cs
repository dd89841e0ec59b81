/*
 * Wraps an inner media frame view model so it can sit on a light desk, and adds a position,
 * z-order, tooltips, a closable flag, an icon and a visibility. Position and icon are read through
 * the inner view model on every get. The two maximize flags are stored here, and visibility is
 * derived from them. Replacing the inner view model or changing either flag raises change
 * notifications for the values that depend on it.
 */
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Order;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.MediaDisplay.Resources.Properties;

namespace Evvovik.Presentation.MediaDisplay
{
    public class LightDeskMediaFrameViewModel : ViewModelBase, ILightDeskMediaFrameViewModel
    {
        protected IImageRepository ImageRepository { get; }

        private IMediaFrameViewModel _innerViewModel;      
        private bool _isClosable;
        private bool _isMaximized;
        private bool _isParentInMaximizedMode;                
        private int _zIndex;
        private string _toolTip;
        private string _disabledToolTip;

        #region Constructors

        public LightDeskMediaFrameViewModel(IImageRepository imageRepository)
        {
            // ToolTip starts as the close-command tooltip resource, and DisabledToolTip starts
            // null.
            ImageRepository = imageRepository;
            _toolTip = Resources.FrameCloseCommandTooltip;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns positive infinity when the inner view model or its model is null, rather than a
        /// real coordinate; Y below follows the same rule.
        /// </summary>
        public double X => InnerViewModel?.Model?.X ?? double.PositiveInfinity;

        public double Y => InnerViewModel?.Model?.Y ?? double.PositiveInfinity;

        public int ZIndex
        {
            get { return _zIndex; }
            set { CompareSetRaiseProperty(ref _zIndex, value, () => ZIndex); }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set { CompareSetRaiseProperty(ref _toolTip, value, () => ToolTip); }
        }

        public string DisabledToolTip
        {
            get { return _disabledToolTip; }
            set { CompareSetRaiseProperty(ref _disabledToolTip, value, () => DisabledToolTip); }
        }

        public IMediaFrameViewModel InnerViewModel
        {
            get { return _innerViewModel; }
            set
            {
                CompareSetRaiseProperty(ref _innerViewModel, value, () => InnerViewModel,
                    onValueChanged: () =>
                    {
                        // The flags are not copied from the new inner view model; these
                        // notifications only make bindings re-read the values already stored here.
                        RaisePropertyChanged(() => IsMaximized);                        
                        RaisePropertyChanged(() => IsParentInMaximizedMode);
                        RaisePropertyChanged(() => Visibility);                        
                    });
            }
        }

        public bool IsCloseable
        {
            get { return _isClosable; }
            set { CompareSetRaiseProperty(ref _isClosable, value, () => IsCloseable); }
        }

        public bool IsMaximized
        {
            get { return _isMaximized; }
            set
            {
                CompareSetRaiseProperty(ref _isMaximized, value, () => IsMaximized,
                    onValueChanged: () => { RaisePropertyChanged(() => Visibility); });
            }
        }

        public bool IsParentInMaximizedMode
        {
            get { return _isParentInMaximizedMode; }
            set
            {
                CompareSetRaiseProperty(ref _isParentInMaximizedMode, value, () => IsParentInMaximizedMode,
                    onValueChanged: () => { RaisePropertyChanged(() => Visibility); });
            }
        }

        public ImageSource Icon
        {
            get
            {
                // If any link in the chain is null, the method returns null without calling the
                // repository.
                if (InnerViewModel?.Model?.MediaRoot?.MediaDescriptor == null)
                    return null;
                return ImageRepository.TryGetDescriptorIcon(InnerViewModel.Model.MediaRoot.MediaDescriptor);
            }
        }

        /// <summary>
        /// The condition reduces to "parent maximized and this frame not maximized". Parent
        /// maximized with this frame maximized gives Visible; parent maximized with this frame not
        /// maximized gives Collapsed; parent not maximized gives Visible whatever IsMaximized
        /// holds.
        /// </summary>
        public System.Windows.Visibility Visibility => IsParentInMaximizedMode && (!IsParentInMaximizedMode || !IsMaximized)
            ? System.Windows.Visibility.Collapsed
            : System.Windows.Visibility.Visible;

        #endregion
    }
}
