using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// One section of an <see cref="Accordion"/>: a header that opens and closes it on a click,
    /// and its content, which the accordion sizes through ExpandedHeight.
    /// </summary>
    [TemplatePart(Name = "PART_Header", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Content", Type = typeof(UIElement))]
    public class AccordionItemContainer : HeaderedContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(AccordionItemContainer), new PropertyMetadata(false));

        public static readonly DependencyProperty ExpandedHeightProperty =
            DependencyProperty.Register("ExpandedHeight", typeof(double), typeof(AccordionItemContainer), new PropertyMetadata(double.NaN));

        private FrameworkElement _header;
        private UIElement _content;

        static AccordionItemContainer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AccordionItemContainer), new FrameworkPropertyMetadata(typeof(AccordionItemContainer)));
        }

        /// <summary>
        /// The accordion the section belongs to; it handles the clicks on the header.
        /// </summary>
        public Accordion Owner { get; set; }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Height of the open content; NaN lets it take what it needs.
        /// </summary>
        public double ExpandedHeight
        {
            get => (double)GetValue(ExpandedHeightProperty);
            set => SetValue(ExpandedHeightProperty, value);
        }

        /// <summary>
        /// Height the header takes up.
        /// </summary>
        public double HeaderSize => _header?.ActualHeight ?? 0;

        /// <summary>
        /// The content part of the template, whose desired size the accordion measures.
        /// </summary>
        public UIElement ContentUIElement => _content ?? this;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_header != null)
                _header.MouseLeftButtonDown -= HandleHeaderMouseDown;

            _header = GetTemplateChild("PART_Header") as FrameworkElement;
            _content = GetTemplateChild("PART_Content") as UIElement;

            if (_header != null)
                _header.MouseLeftButtonDown += HandleHeaderMouseDown;
        }

        private void HandleHeaderMouseDown(object sender, MouseButtonEventArgs e)
        {
            Owner?.ContainerMouseDown(this, e);
        }
    }
}
