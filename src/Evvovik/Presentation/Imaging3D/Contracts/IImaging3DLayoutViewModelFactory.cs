using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using Evvovik.Business.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// Contract of the factory Imaging3DLayoutViewModelFactory, as the modules and views use it.
    /// </summary>
    public interface IImaging3DLayoutViewModelFactory
    {
        IMediaFrameViewModelFactory ViewModelFactory { get; set; }

        IImaging3DLayoutViewModel Create(IImaging3DLayout imaging3DLayout);
    }
}
