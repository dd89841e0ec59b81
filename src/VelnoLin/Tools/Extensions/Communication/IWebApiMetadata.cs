namespace VelnoLin.Tools.Extensions.Communication
{
    using System;

    /// <summary>
    /// Provides management for Web API metadata for DTOs, etc...
    /// </summary>
    public interface IWebApiMetadata
    {
        /// <summary>
        /// Adds the dto metadata.
        /// </summary>
        /// <param name="dtoType">Type of the dto.</param>
        /// <param name="deserializationBehavior">The deserialization behavior.</param>
        /// <param name="includeTypeNamesInSerialization">Should the type names be included with the serialized output?
        /// Note that this is only needed, if a single Collection property in the DTO contains multiple types of DTOs derived
        /// from the same base type.
        /// </param>
        DtoMetadataConfiguration AddDtoMetadata(Type dtoType,
            DeserializationBehavior deserializationBehavior = DeserializationBehavior.Default,
            bool includeTypeNamesInSerialization = false);

        /// <summary>
        /// Gets the metadata for a dto.
        /// </summary>
        /// <param name="dtoType">Type of the dto.</param>
        DtoMetadataConfiguration GetMetadataFor(Type dtoType);
    }
}
