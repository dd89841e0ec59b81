/*
 * Creates a media model of the requested type from a descriptor logical name. JetBrains
 * annotations mark the call pure and its argument and result not null, and the type parameter must
 * be a class implementing IMediaBaseModel.
 */
using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System.Diagnostics.CodeAnalysis;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    public interface IMediaFactory
    {
        [Pure]
        [NotNull]
        [SuppressMessage("ReSharper", "NotNullOrRequiredMemberIsNotInitialized")]
        TMediaModelType CreateMediaModel<TMediaModelType>([NotNull] string descriptorLogicalName)
            where TMediaModelType : class, IMediaBaseModel;
    }
}
