/*
 * Projection kinds, where Unknown, listed first, is the enum's default value.
 */
namespace Evvovik.Business.Imaging3D
{
    internal enum ProjectionType
    {
        Unknown,
        Thin,
        Thick,
    }
}
