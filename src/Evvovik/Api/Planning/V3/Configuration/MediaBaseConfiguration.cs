namespace Evvovik.Api.Planning.V3.Configuration
{
    using System;
    using MediaModelTypes;
    using VelnoLin.Infrastructure.Core.Assertions;
    using Runtime.AggregationContexts;

    /// <summary>
    ///     Non-generic base class to let the mechanism store/process this configuration class easier.
    /// </summary>
    public abstract class MediaBaseConfiguration
    {
        /// <summary>
        /// Protected internal, so only this assembly or subclasses can derive from it; the
        /// properties are filled by the generic subclass.
        /// </summary>
        protected internal MediaBaseConfiguration() { }
        internal Type PayloadType { get; set; }
        internal string StorageFileExtension { get; set; }
        internal Func<IMediaContext, MediaInfo, object> ModelFactory { get; set; }
    }

    /// <summary>
    ///     Generic media base configuration class 
    /// </summary>
    public sealed class MediaBaseConfiguration<T> : MediaBaseConfiguration
    {
        /// <summary>
        /// Constructor for the media base configuration.
        /// </summary>
        /// <param name="storageFileExtension">The extension of the serialized files, e.g. .cmf or .xrmx.</param>
        /// <param name="modelFactory">A factory class, mapping a MediaInfo object to your custom data type.</param>
        public MediaBaseConfiguration(string storageFileExtension, Func<IMediaContext, MediaInfo, T> modelFactory)
        {
            // The NotNull check below is already covered by NotNullOrWhiteSpace; modelFactory
            // itself is not checked, so a null factory only fails when ModelFactory is invoked.
            Assertion.NotNullOrWhiteSpace(storageFileExtension, () => storageFileExtension);
            Assertion.NotNull(storageFileExtension, () => storageFileExtension);
            
            PayloadType = typeof(T);
            StorageFileExtension = storageFileExtension;
            
            // Wraps the typed factory so the host can call it without knowing T; the result comes
            // back boxed as object, and PayloadType records T.
            ModelFactory = (queryService, mediaLoadInfo) =>
                modelFactory(queryService, mediaLoadInfo);
        }
    }
}
