using System;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements
{
    /// <summary>
    /// Base implementation of a report element, which can be attached to a report as header or footer.
    /// </summary>
    public abstract class HeaderFooterBase : FrameworkContentElement
    {
        #region Private members

        /// <summary>
        /// Default sizes in device-independent pixels: body text 10, headline 14 (10 + 4), and 12
        /// (10 + 2), which the constructor gives to site-info row 0.
        /// </summary>
        private const double DEFAULT_TEXT_SIZE = 10.0;
        private const double DEFAULT_HEADLINE_TEXT_SIZE = DEFAULT_TEXT_SIZE + 4.0;
        private const double DEFAULT_HEADER_SITEINFO_ROW1 = DEFAULT_TEXT_SIZE + 2.0;

        /// <summary>
        /// These strings match the names registered for the dependency properties below and must be
        /// renamed together with them.
        /// </summary>
        private const string PROPERTY_NAME_HEIGHT = "Height";
        private const string PROPERTY_NAME_HEADLINE_FONT_SIZE = "HeadlineFontSize";
        private const string PROPERTY_NAME_FONT_SIZE = "FontSize";
        private const string PROPERTY_NAME_FONT_SIZE_SITE_INFO_ROW_0 = "FontSizeSiteInfoRow0";
        private const string PROPERTY_NAME_FONT_SIZE_SITE_INFO_ROW_1 = "FontSizeSiteInfoRow1";
        private const string PROPERTY_NAME_FONT_SIZE_SITE_INFO_ROW_2 = "FontSizeSiteInfoRow2";
        private const string PROPERTY_NAME_FONT_SIZE_SITE_INFO_ROW_3 = "FontSizeSiteInfoRow3";

        #endregion

        #region Public members

        /// <summary>
        /// Delegate to create instances of the content.
        /// </summary>
        public Func<UserControl> CreateInstance { get; set; }

        #region Dependency properties

        #region Height

        /// <summary>
        /// Identifies the Height dependency property
        /// </summary>
        public static readonly System.Windows.DependencyProperty HeightProperty = System.Windows.DependencyProperty.Register("Height",
                                                                                                                            typeof(double), typeof(HeaderFooterBase), (new System.Windows.UIPropertyMetadata(default(double))));

        /// <summary>
        /// Gets or sets Height property. This dependency property indicates the height of the content.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double Height
        {
            // With the LengthConverter attribute, XAML may give this value with a unit. For
            // example, "1in" becomes 96 and "12pt" becomes 16.
            get
            {
                // ReportPaginator does not read this value directly. It passes the element to
                // ReportScaling.Scale and uses the scaled Height for the header or footer row and
                // for the reserved page space.
                return (double)GetValue(HeightProperty);
            }
            set
            {
                SetValue(HeightProperty, value);
            }
        }

        #endregion

        #region Headline FontSize

        /// <summary>
        /// Identifies the HeadlineFontSize dependency property
        /// </summary>
        public static readonly System.Windows.DependencyProperty HeadlineFontSizeProperty = System.Windows.DependencyProperty.Register("HeadlineFontSize",
                                                                                                                                       typeof(double), typeof(HeaderFooterBase),
                                                                                                                                       new System.Windows.UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets HeadlineFontSize property. This dependency property indicates the size of the headline font.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double HeadlineFontSize
        {
            get
            {
                // XAML may give this value with a unit, converted the same way as Height: "12pt"
                // becomes 16.
                return (double)GetValue(HeadlineFontSizeProperty);
            }
            set
            {
                SetValue(HeadlineFontSizeProperty, value);
            }
        }

        #endregion

        #region FontSize

        /// <summary>
        /// Identifies the FontSize dependency property
        /// </summary>
        public static readonly System.Windows.DependencyProperty FontSizeProperty = System.Windows.DependencyProperty.Register("FontSize",
                                                                                                                               typeof(double), typeof(HeaderFooterBase),
                                                                                                                               new System.Windows.UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets FontSize property. This dependency property indicates the font size of the content.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        #region FontSizeRow0

        /// <summary>
        /// Identifies the FontSizeSiteInfoRow0 dependency property
        /// </summary>
        public static readonly System.Windows.DependencyProperty FontSizeSiteInfoRow0Property = System.Windows.DependencyProperty.Register("FontSizeSiteInfoRow0",
                                                                                                                               typeof(double), typeof(HeaderFooterBase),
                                                                                                                               new System.Windows.UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets FontSizeSiteInfoRow0 property. This dependency property indicates the font size of the site info row.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double FontSizeSiteInfoRow0
        {
            get
            {
                // On the report header, ReportPaginator overwrites rows 0 to 3 from the practice
                // data on each page refresh when the data is a DefaultHeaderFooterInfo. Otherwise,
                // and always on the footer, the constructor defaults stay.
                return (double)GetValue(FontSizeSiteInfoRow0Property);
            }
            set
            {
                SetValue(FontSizeSiteInfoRow0Property, value);
            }
        }

        #endregion

        #region FontSizeRow1

        /// <summary>
        /// Identifies the FontSizeSiteInfoRow1 dependency property
        /// </summary>
        public static readonly System.Windows.DependencyProperty FontSizeSiteInfoRow1Property = System.Windows.DependencyProperty.Register("FontSizeSiteInfoRow1",
                                                                                                                               typeof(double), typeof(HeaderFooterBase),
                                                                                                                               new System.Windows.UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets FontSizeSiteInfoRow1 property. This dependency property indicates the font size of the site info row.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double FontSizeSiteInfoRow1
        {
            get
            {
                return (double)GetValue(FontSizeSiteInfoRow1Property);
            }
            set
            {
                SetValue(FontSizeSiteInfoRow1Property, value);
            }
        }

        #endregion

        #region FontSizeRow2

        /// <summary>
        /// Identifies the FontSizeSiteInfoRow2 dependency property
        /// </summary>
        public static readonly System.Windows.DependencyProperty FontSizeSiteInfoRow2Property = System.Windows.DependencyProperty.Register("FontSizeSiteInfoRow2",
                                                                                                                               typeof(double), typeof(HeaderFooterBase),
                                                                                                                               new System.Windows.UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets FontSizeSiteInfoRow2 property. This dependency property indicates the font size of the site info row.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double FontSizeSiteInfoRow2
        {
            get
            {
                return (double)GetValue(FontSizeSiteInfoRow2Property);
            }
            set
            {
                SetValue(FontSizeSiteInfoRow2Property, value);
            }
        }

        #endregion

        #region FontSizeRow3

        /// <summary>
        /// Identifies the FontSizeSiteInfoRow3 dependency property
        /// </summary>
        public static readonly System.Windows.DependencyProperty FontSizeSiteInfoRow3Property = System.Windows.DependencyProperty.Register("FontSizeSiteInfoRow3",
                                                                                                                               typeof(double), typeof(HeaderFooterBase),
                                                                                                                               new System.Windows.UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets FontSizeSiteInfoRow3 property. This dependency property indicates the font size of the site info row.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double FontSizeSiteInfoRow3
        {
            get
            {
                return (double)GetValue(FontSizeSiteInfoRow3Property);
            }
            set
            {
                SetValue(FontSizeSiteInfoRow3Property, value);
            }
        }

        #endregion

        #endregion
        #endregion
        #endregion
        /// <summary>
        /// Constructor.
        /// </summary>
        protected HeaderFooterBase()
        {
            // Local values set here outrank style setters. Attribute values that XAML assigns
            // after construction replace them.
            FontSize = DEFAULT_TEXT_SIZE;
            HeadlineFontSize = DEFAULT_HEADLINE_TEXT_SIZE;
            // Row 0 starts at 12, larger than rows 1 to 3, which start at 10.
            FontSizeSiteInfoRow0 = DEFAULT_HEADER_SITEINFO_ROW1;
            FontSizeSiteInfoRow1 = DEFAULT_TEXT_SIZE;
            FontSizeSiteInfoRow2 = DEFAULT_TEXT_SIZE;
            FontSizeSiteInfoRow3 = DEFAULT_TEXT_SIZE;
        }
    }
}
