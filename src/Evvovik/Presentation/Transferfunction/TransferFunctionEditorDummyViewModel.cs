/*
 * Satisfies ITransferFunctionEditorViewModel with fixed data and no behaviour. The collections are
 * created once and start empty, the number properties store and return whatever is written, and
 * the two message name properties return constants. The control point and segment operations have
 * empty bodies, so calling them changes no state. None of the setters raises a property change
 * notification, so a bound view sees a new Alpha, Intensity or HistogramCanvasWidth only when it
 * reads the value again.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.TransferFunctionEditor.Contracts;
using Evvovik.Business.TransferFunctionEditor.Contracts.PointStack;
using Evvovik.Presentation.TransferFunctionEditor.Contracts;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Evvovik.Presentation.Transferfunction
{
    public class TransferFunctionEditorDummyViewModel : ViewModelBase, ITransferFunctionEditorViewModel
    {
        #region Fields

        /// <summary>
        /// The three collections are readonly and handed out by reference, so callers add to or
        /// clear these same instances, and the properties never swap them for new ones.
        /// </summary>
        private readonly IList<Rectangle> _histogramRectangles = new List<Rectangle>();
        private readonly IList<IControlPointViewModel> _controlPoints = new List<IControlPointViewModel>();
        private readonly PointCollection _polygonPointCollection = new PointCollection();
        private double _histogramCanvasWidth;
        private double _alpha;
        private double _intensity;

        #endregion Fields

        #region Explicit, interface constants

        /// <summary>
        /// Message names are returned by the AdornerPositionChanged and SegmentPositionChanged
        /// properties.
        /// </summary>
        private const string ADORNER_POSITION_CHANGED = "AdornerPositionChanged";
        private const string SEGMENT_POSITION_CHANGED = "SegmentPositionChanged";

        #endregion Explicit, interface constants

        #region IReadOnlyViewModel, IViewModel

        ITransferFunctionEditorModel IReadOnlyViewModel<ITransferFunctionEditorModel>.Model
        {
            // The read-only Model getter always throws, while the settable interface Model is an
            // unused auto-property. Code that reads Model through the read-only interface fails on
            // this class.
            get { throw new NotSupportedException("Model is not supported."); }
        }

        /// <summary>
        /// A value written through this interface is stored, but the read-only Model above still
        /// throws rather than return it.
        /// </summary>
        ITransferFunctionEditorModel IViewModel<ITransferFunctionEditorModel>.Model { get; set; }

        public IList<Rectangle> HistogramRectangles
        {
            get { return _histogramRectangles; }
        }

        public IList<IControlPointViewModel> ControlPoints
        {
            get { return _controlPoints; }
        }

        /// <summary>
        /// Any width is accepted as given, including zero or negative values, because no check is
        /// made.
        /// </summary>
        public double HistogramCanvasWidth { get { return _histogramCanvasWidth; } set { _histogramCanvasWidth = value; } }

        public PointCollection PolygonPointCollection
        {
            get { return _polygonPointCollection; }
        }

        /// <summary>
        /// The same constant string is returned on every read, so a listener can match the message
        /// name by plain string equality.
        /// </summary>
        public string AdornerPositionChanged
        {
            get { return ADORNER_POSITION_CHANGED; }
        }

        public string SegmentPositionChanged
        {
            get { return SEGMENT_POSITION_CHANGED; }
        }

        public double Alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }

        public double Intensity
        {
            get { return _intensity; }
            set { _intensity = value; }
        }

        #endregion IReadOnlyViewModel, IViewModel

        #region ITransferFunctionEditorViewModel

        /// <summary>
        /// The point argument is ignored and ControlPoints stays as it was; the operations below
        /// behave the same way.
        /// </summary>
        public void AddControlPoint(Point point)
        {
        }

        public void DeleteCurrentControlPoint()
        {
        }

        public void ModifyControlPoint(Point point)
        {
        }

        public void ModifyCurrentControlPoint()
        {
        }

        public void MoveSegment(double xOffset)
        {
        }

        public void PickSegment(Point point)
        {
        }

        public void ReleaseSegment()
        {
        }

        #endregion ITransferFunctionEditorViewModel
    }
}
