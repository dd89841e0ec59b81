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
    /// Interactors name the same event under more than one name; those names share its value.
    /// LostMouseCapture ends a drag whose button-up went elsewhere.
    /// </summary>
    public enum MouseEventType
    {
        MouseDown, MouseMove, MouseUp, MouseWheel, MouseDoubleClick, LostMouseCapture,
        ButtonDown = MouseDown, Move = MouseMove, MouseMoved = MouseMove, ButtonUp = MouseUp,
        DoubleClick = MouseDoubleClick, MouseDbClk = MouseDoubleClick, Wheel = MouseWheel, Press = MouseDown, Release = MouseUp
    }
    public enum KeyEventType { KeyDown, KeyUp, Press = KeyDown, Release = KeyUp }
    /// <summary>
    /// NoInterest, CursorChange and Responsible express how strongly an interactor claims an event.
    /// IgnoreInput and HandledNo are other names of NoInterest; OnlyKnownEvents and ScaleCursor (an idle
    /// state that shows its cursor) of CursorChange; FilterInput and Greedy (a state that takes the events) of
    /// Responsible.
    /// </summary>
    public enum InteractorResponse
    {
        NoInterest, CursorChange, Responsible,
        IgnoreInput = NoInterest, HandledNo = NoInterest, OnlyKnownEvents = CursorChange, ScaleCursor = CursorChange,
        FilterInput = Responsible, Greedy = Responsible
    }

    /// <summary>
    /// NoButton is None; ZoomButton is the right button (panning takes the middle one).
    /// </summary>
    public enum MouseButtonType { None, Left, Right, Middle, XButton1, XButton2, NoButton = None, ZoomButton = Right }

    /// <summary>
    /// VisualElements draws a control point as a square, AbstractObject as a circle; NotRenderedControlPoints
    /// is hit by nothing.
    /// </summary>
    public enum ControlPointRenderModeEnum { Circle, Square, NotRenderedControlPoints, VisualElements = Square, AbstractObject = Circle }

    /// <summary>
    /// Explicit values start at 1, so a default(LineRenderMode) of 0 is not a named mode.
    /// Single is LineList (each pair of points a line); Devices draws in device pixels; PerpecutiveCorrectLines
    /// is another name of PerspectiveCorrectedQuadLine.
    /// </summary>
    public enum LineRenderMode
    {
        PointList = 1, LineList = 2, LineStrip = 3, Devices = 4, PerspectiveCorrectedQuadLine = 5,
        Single = LineList, PerpecutiveCorrectLines = PerspectiveCorrectedQuadLine
    }
}
