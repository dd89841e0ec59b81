namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// The Texture size will be ignored for the <c>Gray8</c> and <c>Gray16</c> texture type. 
    /// A one-dimensional texture lookup table will be created instead.
    /// </summary>
    public enum TextureFormatType : int
    {
        /// <summary>
        /// Gray types ignore textureSize.Z and create a 1D lookup table instead of a texture of the
        /// given size.
        /// </summary>
        Gray8 = 0,   // textureSize.Z will be ignored. A 1D LUT will be created instead.
        Gray16, // textureSize.Z will be ignored. A 1D LUT will be created instead.
        /// <summary>
        /// Color uses 2 bytes per texel and ColorAlpha 4, so a 256x256 texture takes 131072 and
        /// 262144 bytes.
        /// </summary>
        Color,      // 16 bits RGB 565
        ColorAlpha,  // 32 bits RGBA8888
        /// <summary>
        /// 32 bits a texel, blue, green, red and an unused byte (D3DFMT_X8R8G8B8).
        /// </summary>
        Bgr32,
        /// <summary>
        /// 32 bits a texel, blue, green, red and alpha (D3DFMT_A8R8G8B8).
        /// </summary>
        Bgra32
    }

    /// <summary>
    /// LostMouseCapture ends a drag whose button-up went elsewhere.
    /// </summary>
    public enum MouseEventType { MouseDown, MouseMove, MouseUp, MouseWheel, MouseDoubleClick, LostMouseCapture }
    public enum KeyEventType { KeyDown, KeyUp }
    /// <summary>
    /// NoInterest, CursorChange and Responsible express how strongly an interactor claims an event.
    /// </summary>
    public enum InteractorResponse { NoInterest, CursorChange, Responsible }

    public enum MouseButtonType { None, Left, Right, Middle, XButton1, XButton2 }

    /// <summary>
    /// NotRenderedControlPoints is hit by nothing.
    /// </summary>
    public enum ControlPointRenderModeEnum { Circle, Square, NotRenderedControlPoints }

    /// <summary>
    /// Explicit values start at 1, so a default(LineRenderMode) of 0 is not a named mode.
    /// Devices draws in device pixels.
    /// </summary>
    public enum LineRenderMode { PointList = 1, LineList = 2, LineStrip = 3, Devices = 4, PerspectiveCorrectedQuadLine = 5 }
}
