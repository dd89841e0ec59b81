using Evvovik.Quatato.Visualization.DX;

/// <summary>
/// The global functions of the native volume renderer module. The Direct3D renderer is not part of this
/// build: there is no geometry buffer to clear and no native clip box to reset, so both do nothing.
/// </summary>
internal static partial class Module1
{
    public static void ClearGeometryBuffer(RenderEngineDX engine)
    {
    }

    public static void InitClipBox(ClipBox clipBox)
    {
    }
}
