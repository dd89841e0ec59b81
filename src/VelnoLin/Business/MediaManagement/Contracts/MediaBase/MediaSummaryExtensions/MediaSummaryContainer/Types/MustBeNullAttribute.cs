using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// Marks a container member or parameter whose media summary may be missing (null), e.g. the
    /// texture of a surface. It only documents this; nothing checks it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.Field)]
    public sealed class MustBeNullAttribute : Attribute
    {
    }
}
