/*
 * Unwraps an array of FenterixInjectionMember into the Unity InjectionMember objects they hold, in
 * the same order, for Unity calls that take InjectionMember arrays.
 */
using Microsoft.Practices.Unity;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Container.Extensions
{
    internal static class FenterixInjectionMemberExtensions
    {
        #region Public members

        public static InjectionMember[] ToInjectionMembers(this FenterixInjectionMember[] injectionMembers)
        {
            // When this check fails, the result is a fresh empty array rather than null.
            if (!injectionMembers.IsNotNullOrEmpty())
                return new InjectionMember[0];

            return injectionMembers.Select(fenterixInjectionMember => fenterixInjectionMember.InjectionMember).ToArray();
        }

        #endregion Public members
    }
}
