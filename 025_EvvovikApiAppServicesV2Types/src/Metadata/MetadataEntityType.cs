namespace Evvovik.Api.AppServices.V2.Types.Metadata
{
    /// <summary>
    /// Lower-case member names are the values sent when enums are serialized by name; renaming
    /// changes the wire format.
    /// </summary>
    public enum MetadataEntityType { media, order, patient, device, qualitycheck }
}
