using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Business.PatientManagement.Internal
{
    /// <summary>
    /// Provides access to data transfer object objects.
    /// </summary>
    internal interface IDtoAccess<out TDto>
        where TDto : DtoBase
    {
        /// <summary>
        /// Provides direct access to the underlying data transfer object.
        /// 
        /// Be cautious with usage
        /// </summary>
        TDto Dto { get; }
    }
}
