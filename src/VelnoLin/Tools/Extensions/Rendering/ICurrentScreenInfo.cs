/*
 * Current screen resolution in dots per inch, both overall and per axis.
 */
namespace VelnoLin.Tools.Extensions.Rendering
{
    public interface ICurrentScreenInfo
    {
        double ResolutionInDpi { get; }

        double DpiX { get; }

        double DpiY { get; }
    }
}
