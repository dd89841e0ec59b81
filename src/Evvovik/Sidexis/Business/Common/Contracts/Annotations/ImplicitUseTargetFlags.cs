/*
 * Bit flags for where implicit use applies; WithMembers combines Itself and Members.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
