namespace Evvovik.Api.AppServices.V2.Types.Metadata
{
    /// <summary>
    /// Member names are the path segment of the metadata URLs (v2/{entityType}/...), which the
    /// server binds back to this enum by name.
    /// </summary>
    public enum MetadataEntityType { Media, Order, Patient, Device, QualityCheck }
}
