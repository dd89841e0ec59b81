using System.Globalization;

namespace VelnoLin.Business.Model.Contracts.MediaBaseDescriptor
{
    /// <summary>
    /// When culture is null, the names are not made culture specific.
    /// </summary>
    public interface IMediaDescriptorNameResolver
    {
        /// <summary>
        /// Returns a short image description, culture specific, if culture info given.
        /// </summary>
        string ShortName(IMediaBaseDescriptorModel descriptor, CultureInfo culture = null);

        /// <summary>
        /// Returns a verbose image description, culture specific, if culture info given.
        /// </summary>
        string VerboseName(IMediaBaseDescriptorModel descriptor, CultureInfo culture = null);
    }
}
