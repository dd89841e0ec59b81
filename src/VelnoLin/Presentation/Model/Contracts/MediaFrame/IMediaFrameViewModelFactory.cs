using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Contracts;
using System;

namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    public interface IMediaFrameViewModelFactory : IMediaFrameViewModelInterceptor
    {
        /// <summary>
        /// Creates new instance of IMediaFrameViewModel.
        /// </summary>
        /// <returns>New instance of IMediaFrameViewModel.</returns>
        IMediaFrameViewModel CreateViewModel(IMediaFrameModel model);

        /// <summary>
        /// Creates new generic instance of IMediaFrameViewModel.
        /// </summary>
        T CreateViewModel<T>() where T : IMediaFrameViewModel;
    }

    public interface IMediaFrameViewModelInterceptor
    {
        /// <summary>
        /// Action to be called (for interception purposes) of each created IMediaFrameViewModel.
        /// </summary>
        /// <param name="action">Action to be called (for interception purposes) of each created IMediaFrameViewModel.</param>
        void RegisterOnCreated(Action<IMediaFrameViewModel> action);

        /// <summary>
        /// Action to be called (for interception purposes) of each created T.
        /// </summary>
        /// <typeparam name="T">Target type.</typeparam>
        /// <param name="action">Action to be called (for interception purposes) of each created IMediaFrameViewModel.</param>
        void RegisterOnCreated<T>(Action<T> action) where T : IMediaFrameViewModel;
    }
}
