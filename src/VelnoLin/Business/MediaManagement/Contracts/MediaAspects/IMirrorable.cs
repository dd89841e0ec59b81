using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaAspects
{
    /// <summary>
    /// Mirroring can be set absolutely or applied on top; accommodation tracks a pending
    /// adjustment.
    /// </summary>
    public interface IMirrorable
    {
        AxisAligned2DMirroring Mirroring { get; }

        /// <summary>
        /// While set, mirroring changes are collected in AccommodatedMirroring, which is null when
        /// nothing is pending.
        /// </summary>
        bool AccommodateMirroring { get; set; }

        AxisAligned2DMirroring? AccommodatedMirroring { get;}

        /// <summary>
        /// Clears <see cref="AccommodatedMirroring"/>.
        /// </summary>
        /// <remarks>Models can use an internal timer to delay the apply.</remarks>
        void SetMirroring(AxisAligned2DMirroring mirroring);

        bool CanSetMirroring(AxisAligned2DMirroring mirroring);

        /// <summary>
        /// Applies a device mirroring to the dcsMediaFrame. This will not clear any previous accommodation.
        /// </summary>
        /// <remarks>Models can use an internal timer to delay the apply.</remarks>
        void Mirror(AxisAligned2DMirroring mirroring);

        bool CanMirror(AxisAligned2DMirroring mirroring);
    }
}
