/*
 * Forces a Lazy's value only when the condition holds, returning the same instance.
 */
using System;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryTypes
{
    internal static class Extensions
    {
        public static Lazy<T> EvaluateWhen<T>(this Lazy<T> instance, bool condition)
        {
            // The discard reads Value solely to trigger evaluation.
            if (condition)
                _ = instance.Value;

            return instance;
        }
    }
}
