/*
 * Defines a report as a WPF content element that XAML fills with a header, a footer and one
 * content element. Page padding, a base font size, a reference paper height and a layout format
 * are dependency properties, so markup can set or bind them. Assigning a DataContext, either
 * directly or through IReportDocument, passes it on to the three parts and then flushes pending
 * bindings. Disposing or finalizing detaches that DataContextChanged handler.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    /// <summary>
    /// A single child element written inside the report in XAML becomes the Content value.
    /// </summary>
    [ContentProperty("Content")]
    public sealed class ReportDocument : FrameworkContentElement, IReportDocument, IDocumentPaginatorSource
    {
        #region Dependency Properties

        public static readonly DependencyProperty PageOffsetProperty = DependencyProperty.Register(
            "PageOffset",
            typeof(Vector),
            typeof(ReportDocument),
            new PropertyMetadata(new Vector(0, 0)));

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header",
            typeof(ReportHeader),
            typeof(ReportDocument),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register(
            "Footer",
            typeof(ReportFooter),
            typeof(ReportDocument),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content",
            typeof(FrameworkElement),
            typeof(ReportDocument),
            new UIPropertyMetadata(null));

        /// <summary>
        /// The default padding is the same on all four sides. LengthConverter turns "1cm" into
        /// device-independent units of 1/96 inch, roughly 37.8, and GetValueOrDefault gives 0 if
        /// the conversion yields null.
        /// </summary>
        public static readonly DependencyProperty PagePaddingProperty = DependencyProperty.Register(
            "PagePadding",
            typeof(Thickness),
            typeof(ReportDocument),
            new UIPropertyMetadata(new Thickness(((double?)new LengthConverter().ConvertFrom("1cm")).GetValueOrDefault())));

        public static readonly DependencyProperty ReferencePaperHeightProperty = DependencyProperty.Register(
            "ReferencePaperHeight",
            typeof(double),
            typeof(ReportDocument),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register(
            "FontSize",
            typeof(double),
            typeof(ReportDocument),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty LayoutFormatProperty = DependencyProperty.Register(
            "LayoutFormat",
            typeof(ReportLayoutFormats),
            typeof(ReportDocument),
            new UIPropertyMetadata(null));

        #endregion DependencyProperty

        private const double DEFAULT_FONT_SIZE = 12.0;
        private static readonly DependencyPropertyDescriptor _dataContextPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(DataContextProperty, typeof(FrameworkContentElement));
        private const double DEFAULT_A4_HEIGHT = 1123.1999999999998;
        private bool _disposed;

        /// <summary>
        /// Every report starts with font size 12 and the reference height below, set as local
        /// values. Subscribing here is what makes later DataContext assignments reach Content,
        /// Header and Footer.
        /// </summary>
        public ReportDocument()
        {
            FontSize = DEFAULT_FONT_SIZE;
            ReferencePaperHeight = DEFAULT_A4_HEIGHT;

            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Dispose(bool) ignores its flag, so the finalizer path does the same work as Dispose():
        /// it only unsubscribes the handler.
        /// </summary>
        ~ReportDocument()
        {
            Dispose(false);
        }

        /// <summary>
        /// This is a plain CLR property, unlike the dependency properties above, so it raises no
        /// change notification and cannot be a binding target.
        /// </summary>
        public bool DisableHeaderFooter { get; set; }

        #region Public Interface

        public ReportLayoutFormats LayoutFormat
        {
            get { return (ReportLayoutFormats)GetValue(LayoutFormatProperty); }
            set { SetValue(LayoutFormatProperty, value); }
        }

        /// <summary>
        /// This backing field lives outside the dependency property system. The internal setter
        /// raises PropertyChanged only when the value changes, with the name "ActualLayoutFormat"
        /// supplied by CallerMemberName.
        /// </summary>
        private ReportLayoutFormats _actualLayoutFormat;
        public ReportLayoutFormats ActualLayoutFormat
        {
            get
            {
                return _actualLayoutFormat;
            }
            internal set
            {
                if (value == _actualLayoutFormat)
                {
                    return;
                }
                _actualLayoutFormat = value;
                OnPropertyChanged();
            }
        }

        public Thickness PagePadding
        {
            get { return (Thickness) GetValue(PagePaddingProperty); }
            set { SetValue(PagePaddingProperty, value); }
        }

        public ReportHeader Header
        {
            get { return (ReportHeader) GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public ReportFooter Footer
        {
            get { return (ReportFooter)GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }

        public FrameworkElement Content
        {
            get { return (FrameworkElement) GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// LengthConverter lets XAML give this value as a unit string such as "29.7cm", which is
        /// converted to device-independent units.
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double ReferencePaperHeight
        {
            
            get { return (double) GetValue(ReferencePaperHeightProperty); }
            set { SetValue(ReferencePaperHeightProperty, value); }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// This member is write-only: code holding only an IReportDocument sets the inherited
        /// DataContext, which triggers OnDataContextChanged.
        /// </summary>
        object IReportDocument.DataContext
        {
            set { DataContext = value; }
        }

        public object HeaderFooterData { get; set; }
        #endregion Public Interface

        #region Public

        /// <summary>
        /// There is no setter here, so the offset stays at the (0,0) default unless SetValue is
        /// called on PageOffsetProperty.
        /// </summary>
        public Vector PageOffset
        {
            get { return (Vector) GetValue(PageOffsetProperty); }
        }

        #endregion Public

        #region IDispose implementation

        public DocumentPaginator DocumentPaginator { get; private set; }
        
        public event PropertyChangedEventHandler PropertyChanged;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            DataContextChanged -= OnDataContextChanged;
            _disposed = true;
        }

        #endregion IDispose implementation

        #region Private Methods

        /// <summary>
        /// Content, Header and Footer must all be non-null when DataContext changes, because each
        /// is used without a check. Only Content receives the context wrapped in a
        /// ReportContentData; Header and Footer get the raw object. The flush comes last, after all
        /// three assignments, so their bindings are processed before control returns.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Content.DataContext = new ReportContentData {Context = DataContext};
            Header.DataContext = DataContext;
            Footer.DataContext = DataContext;
            ReportHelper.FlushPendingBindingOperations();
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Private Methods
    }
}
