/*
 * Wraps filter-chain elements of a media frame in view models, giving each one an action that asks
 * the frame to remove that element's filter.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    internal class FilterViewModelFactory
    {
        private readonly IMediaFrameModel _mediaFrameModel;

        public FilterViewModelFactory(IMediaFrameModel mediaFrameModel)
        {
            _mediaFrameModel = mediaFrameModel;
        }

        public ViewFilterViewModel ToFilterViewModel(IFilterChainElement filter)
        {
            // The lambda captures this element, so each view model's remove action passes only its
            // own filter, wrapped in a one-element array.
            return new ViewFilterViewModel(filter, () => _mediaFrameModel.Remove(new IFenterixViewFilter[] { filter.Filter }));
        }
    }
}
