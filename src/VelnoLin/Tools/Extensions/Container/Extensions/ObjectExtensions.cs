/*
 * Prepares constructor or method arguments for Unity by replacing each
 * FenterixInjectionParamterValue wrapper with the Unity value it holds, leaving other elements
 * unchanged and keeping order and length.
 */
using Microsoft.Practices.Unity;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Container.Extensions
{
    internal static class ObjectExtensions
    {
        #region Public members

        public static object[] ToInjectionParameterValues(this object[] parameterValues)
        {
            // In this case the same array instance is returned, not a copy.
            if (parameterValues.IsNullOrEmpty())
                return parameterValues;

            return parameterValues.Select(TryConvertToInjectionParameterValue).ToArray();
        }

        private static object TryConvertToInjectionParameterValue(this object possibleFenterixInjectionParameterValue)
        {
            // A failed 'as' cast yields null, so plain values pass through unchanged, and so do
            // null elements.
            var tryParseFenterixParameterValue = possibleFenterixInjectionParameterValue as FenterixInjectionParamterValue;
            return tryParseFenterixParameterValue == null
                ? possibleFenterixInjectionParameterValue
                : tryParseFenterixParameterValue.InjectionParameterValue;
        }

        #endregion Public members
    }
}
