using System.Linq;
using VelnoLin.Data.Dto;

namespace VelnoLin.Business.Model.Contracts.MediaBaseDescriptor
{
    /// <summary>
    /// The interface of the MediaBaseDescriptorFactory
    /// </summary>
    public interface IMediaBaseDescriptorFactoryInternal
    {
        /// <summary>
        /// Returns an MediaBaseDescriptorModel from a MediaBaseDescriptorDto.
        /// </summary>
        /// <param name="mediaBaseDescriptor">The MediaBaseDescriptorDto</param>
        /// <returns>the model</returns>
        IMediaBaseDescriptorModel CreateMediaBaseDescriptorModel(MediaBaseDescriptorDto mediaBaseDescriptor);
    }
}
