namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// Root of the media frame type hierarchy; the instance MFTypes.Any stands for any frame type.
    /// A request for a type matches that type and every type derived from it, and the persisted
    /// ID comes from a PersistenceIDAttribute on the class, else from its full type name.
    /// </summary>
    public class MFType : PersistenceIDFromAttribute
    {
        /// <summary>
        /// Not public, so outside code uses the shared instances in MFTypes.
        /// </summary>
        protected internal MFType()
        { }
    }
}
