/*
 * Extends workspace info with a suitability check and a preference flag.
 */
using System;

namespace VelnoLin.Presentation.Controls.Contracts.OpenMedia
{
    public interface ISuitableWorkspaceInfo: IWorkspaceInfo
    {

        /// <summary>
        /// Being a delegate, suitability is evaluated at each call.
        /// </summary>
        Func<bool> IsSuitable { get; }
        bool IsPrefered { get; }

    }
}
