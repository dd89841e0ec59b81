using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// An object of the domain store, known by its store id.
    /// </summary>
    public interface IDomainObject
    {
        /// <summary>The id the store gave the object; 0 before it was stored.</summary>
        long GetID();
    }

    /// <summary>
    /// Something with a position in patient space that can be moved.
    /// </summary>
    public interface IPosition3D
    {
        Point3D Position { get; set; }
    }

    /// <summary>
    /// The gray value properties of a volume: its largest possible gray value and the gray value of bone
    /// (the one in use and the one the volume came with).
    /// </summary>
    public class VolumeDataProperties
    {
        public int MaxGrayValue { get; set; }

        public int BoneGrayValue { get; set; }

        public int DefaultBoneGrayValue { get; set; }
    }
}
