namespace VelnoLin.Tools.ParameterTypeSystem
{
    /// <summary>
    /// An optional base type for runtime parameters. This does not have any functionality other than to enforce the generic <see cref="IRuntimeParameter{T}"/>.
    /// </summary>
    internal abstract class BaseParameter
    {
        /// <summary>
        /// Lets non-generic code ask whether a parameter has a getter without knowing T.
        /// </summary>
        internal abstract bool HasRuntimeInfo { get; }
    }
}
