using System;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain.Context
{
    /// <summary>
    /// How the text of a free text note is laid out in its rectangle; the value is the one the annotation model
    /// stores (TextModeValue).
    /// </summary>
    public enum FreeTextMode
    {
    }

    /// <summary>
    /// The corner of a free text note's rectangle that was moved; None when the whole rectangle changed.
    /// </summary>
    public enum RectangleCorner
    {
        None,
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft
    }

    /// <summary>
    /// Where a free text note's rectangle stands and how the scene maps it.
    /// </summary>
    public class RectangleParams
    {
        public OrientedRectangle Rectangle { get; set; }

        public bool MapControlPointsToProjection { get; set; }

        public Func<OrientedPlane> GetProjectionPlane { get; set; }

        public Func<double> GetSceneResolution { get; set; }

        public OrientedPlane OriginalProjectionPlane { get; set; }
    }

    /// <summary>
    /// Passes the free text note's requests for the user's text to its owner (the action given to it) and tells
    /// the note when the user's input is done.
    /// </summary>
    public class UserInputRequestDispatcher
    {
        private readonly Action _requestUserInput;

        public UserInputRequestDispatcher(Action requestUserInput)
        {
            _requestUserInput = requestUserInput;
        }

        /// <summary>
        /// Raised when the user finished entering the text.
        /// </summary>
        public event Action UserInputRequestFinished;

        /// <summary>
        /// Asks the owner for the user's text.
        /// </summary>
        public void RequestUserInput()
        {
            _requestUserInput?.Invoke();
        }

        public void RaiseUserInputRequestFinished()
        {
            UserInputRequestFinished?.Invoke();
        }

        /// <summary>
        /// The selected note's text is edited: the user is asked for it again.
        /// </summary>
        public void SelectionOccured()
        {
            RequestUserInput();
        }
    }

    /// <summary>
    /// The state of a free text note in a scene: its rectangle, text, text size and mode, each raising its
    /// event when it changes. (The note's frame and the dragging of its corners belong to the Direct3D
    /// engine, which is not rebuilt.)
    /// </summary>
    public class FreeTextContext
    {
        private OrientedRectangle _rectangle;
        private string _userText;
        private double _textSize;
        private FreeTextMode _textMode;

        public FreeTextContext(RectangleParams rectangleParams, UserInputRequestDispatcher inputRequestDispatcher, string userText,
            double initialSceneResolution, double textSize, FreeTextMode textMode)
        {
            RectangleParams = rectangleParams;
            InputRequestDispatcher = inputRequestDispatcher;
            InitialSceneResolution = initialSceneResolution;
            _rectangle = rectangleParams.Rectangle;
            _userText = userText;
            _textSize = textSize;
            _textMode = textMode;
        }

        public event EventHandler<RectangleCorner> RectangleChangedEvent;

        public event EventHandler<(string oldText, string newText)> TextChangedEvent;

        public event EventHandler<(double oldTextSize, double newTextSize)> TextSizeChangedEvent;

        public event EventHandler<(FreeTextMode oldTextMode, FreeTextMode newTextMode)> TextModeChangedEvent;

        public RectangleParams RectangleParams { get; }

        public UserInputRequestDispatcher InputRequestDispatcher { get; }

        public double InitialSceneResolution { get; }

        public OrientedPlane OriginalProjectionPlane => RectangleParams.OriginalProjectionPlane;

        public OrientedRectangle Rectangle
        {
            get => _rectangle;
            set
            {
                _rectangle = value;
                RectangleChangedEvent?.Invoke(this, RectangleCorner.None);
            }
        }

        public string UserText
        {
            get => _userText;
            set
            {
                var old = _userText;
                _userText = value;
                if (old != value)
                    TextChangedEvent?.Invoke(this, (old, value));
            }
        }

        public double TextSize
        {
            get => _textSize;
            set
            {
                var old = _textSize;
                _textSize = value;
                if (!old.Equals(value))
                    TextSizeChangedEvent?.Invoke(this, (old, value));
            }
        }

        public FreeTextMode TextMode
        {
            get => _textMode;
            set
            {
                var old = _textMode;
                _textMode = value;
                if (old != value)
                    TextModeChangedEvent?.Invoke(this, (old, value));
            }
        }

        /// <summary>
        /// The centre of the rectangle in the scene's projection coordinates.
        /// </summary>
        public Point3D CenterProjection => _rectangle.P + (_rectangle.U + _rectangle.V) / 2;

        /// <summary>
        /// The centre of the rectangle in world coordinates, which a slice's projection coordinates are.
        /// </summary>
        public Point3D CenterWorld => CenterProjection;

        /// <summary>
        /// The unit normal of the rectangle (U × V).
        /// </summary>
        public Vector3D CalcNormalVector()
        {
            var normal = Vector3D.CrossProduct(_rectangle.U, _rectangle.V);
            if (normal.Length > 0)
                normal.Normalize();
            return normal;
        }
    }
}
