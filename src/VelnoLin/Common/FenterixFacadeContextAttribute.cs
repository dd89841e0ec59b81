namespace VelnoLin.Common
{
    using System;
    using Tools.Extensions.Modularity;
    
    /// <summary>
    /// Intended to be used on projects that limit/enforce the number of facade classes allowed, to allow validation of calling facade classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class FenterixFacadeContextAttribute : Attribute
    {
        /// <summary>
        /// With no constructor arguments this holds an empty array, not null; the setter accepts
        /// null, so readers should allow for it.
        /// </summary>
        private ModuleExecutionContext[] _validContexts;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="validContexts">Collection of valid contexts whereby authority references are allowed.</param>
        public FenterixFacadeContextAttribute(params ModuleExecutionContext[] validContexts) => ValidContexts = validContexts;

        /// <summary>
        /// The contexts in which the facade may be used.
        /// </summary>
        public ModuleExecutionContext[] ValidContexts
        {
            // The array is returned as stored, so callers that change its elements change this
            // attribute's contexts.
            get => _validContexts;
            set => _validContexts = value;
        }
    }
}
