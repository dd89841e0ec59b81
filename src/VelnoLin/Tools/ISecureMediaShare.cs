/*
 * Exposes a UNC path string for a shared location.
 */
namespace VelnoLin.Tools
{
    public interface ISecureMediaShare
    {
        string UncPath { get; }
    }
}
