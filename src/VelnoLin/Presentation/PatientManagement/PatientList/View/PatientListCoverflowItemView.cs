/*
 * A content control for one coverflow entry that shows a string and records the span of positions
 * over which it appears. The midpoint of that span is computed once at construction. The relative
 * delta to the current item and the relative size are open for callers to set. The static
 * constructor points WPF at a default style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
    internal class PatientListCoverflowItemView : ContentControl
    {
        private readonly string _content;

        private readonly double _startOfAppearance;

        private readonly double _endOfAppearance;

        private readonly double _midpointOfAppearance;

        private double _relativeDeltaToCurrentItem;

        private double _relativeSize;

        public PatientListCoverflowItemView(string content, double startOfAppearance, double endOfAppearance)
        {
            _content = content;
            this._startOfAppearance = startOfAppearance;
            this._endOfAppearance = endOfAppearance;
            // For example, a start of 0.2 and an end of 0.6 give 0.2 + 0.4 / 2 = 0.4. A reversed
            // span still gives the midpoint.
            _midpointOfAppearance = startOfAppearance + (endOfAppearance - startOfAppearance) / 2;
            Content = _content;
        }

        public double EndOfAppearance => _endOfAppearance;

        public double StartOfAppearance => _startOfAppearance;

        public double MidpointOfAppearance => _midpointOfAppearance;

        public double RelativeDeltaToCurrentItem
        {
            get { return _relativeDeltaToCurrentItem; }
            // These setters store the value without raising a change notification.
            set
            {
                _relativeDeltaToCurrentItem = value;
            }
        }

        public double RelativeSize
        {
            get { return _relativeSize; }
            set
            {
                _relativeSize = value;
            }
        }

        static PatientListCoverflowItemView()
        {
            // Without this override, the control would take the ContentControl style instead of a
            // theme style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PatientListCoverflowItemView), new FrameworkPropertyMetadata(typeof(PatientListCoverflowItemView)));
        }

    }
}
