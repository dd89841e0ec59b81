namespace VelnoLin.Business.Model.MediaBaseDescriptor
{
    /// <summary>
    /// Internal representation of a media base descriptor model.
    /// </summary>
    public interface IMediaBaseDescriptorModelInternal : VelnoLin.Business.Model.Contracts.MediaBaseDescriptor.IMediaBaseDescriptorModel
    {
        /// <summary>
        /// Media base descriptor data.
        /// </summary>
        VelnoLin.Data.Dto.MediaBaseDescriptorDto MediaBaseDescriptor { get; set; }
    }
}
