/*
 * Exposes underlying data; "out T" makes the interface covariant in T.
 */
namespace VelnoLin.Presentation.Scenes3D.DataTypes
{
    public interface IDataAdapterInternal<out T>
    {
        T InternalData { get; }
    }
}
