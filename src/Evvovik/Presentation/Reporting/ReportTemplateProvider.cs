/*
 * Builds report documents from XAML resources for a given report type and style. The public
 * GetTemplate checks the argument types. The private overload then loads the report's
 * ResourceDictionary again, takes the document stored under the type's enum name, and attaches the
 * style. Styles are loaded once per ReportStyles value and cached in a static dictionary under a
 * lock, so all documents of one style share one ResourceDictionary. Header and footer get
 * factories that load a new UserControl on each call and merge that shared style into it.
 */
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Presentation.Common.Reporting;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.Reporting
{
    /// <inheritdoc />
    public sealed class ReportTemplateProvider : IReportTemplateProvider
    {
        private const string SINGLE_IMAGE_REPORT_URI = "/Fenterix;component/Evvovik.Presentation.ReportingModule/Reports/SingleImageReport.xaml";
        private const string MULTI_IMAGE_REPORT_URI = "/Fenterix;component/Evvovik.Presentation.ReportingModule/Reports/MultiImageReport.xaml";

        private const string DEFAULT_STYLE_URI = "/Fenterix;component/Evvovik.Presentation.ReportingModule/Reports/DefaultStyle.xaml";
        private const string DEFAULT_HEADER_URI = "/Fenterix;component/Evvovik.Presentation.ReportingModule/Reports/DefaultHeader.xaml";
        private const string DEFAULT_FOOTER_URI = "/Fenterix;component/Evvovik.Presentation.ReportingModule/Reports/DefaultFooter.xaml";

        private const string DICOM_STYLE_URI = "/Fenterix;component/Evvovik.Presentation.ReportingModule/Reports/DicomStyle.xaml";
        private const string DICOM_HEADER_URI = "/Fenterix;component/Evvovik.Presentation.ReportingModule/Reports/DicomHeader.xaml";
        private const string DICOM_FOOTER_URI = "/Fenterix;component/Evvovik.Presentation.ReportingModule/Reports/DicomFooter.xaml";

        /// <summary>
        /// Guards only _styles; the other two tables are filled in the static constructor and only
        /// read after that.
        /// </summary>
        private static readonly object _lock;
        private static readonly Dictionary<ReportTypes, string> _supportedTypes;
        /// <summary>
        /// Each style maps to its style dictionary path, header path and footer path, in that
        /// order, read as Item1 to Item3.
        /// </summary>
        private static readonly Dictionary<ReportStyles, Tuple<string, string, string>> _supportedStyles;
        /// <summary>
        /// Cache filled lazily by GetTemplate; no entry is ever removed.
        /// </summary>
        private static readonly Dictionary<ReportStyles, ReportFormatStyleData> _styles;

        static ReportTemplateProvider()
        {
            _lock = new object();
            _styles = new Dictionary<ReportStyles, ReportFormatStyleData>();

            _supportedTypes = new Dictionary<ReportTypes, string>
            {
                {ReportTypes.SingleImage, SINGLE_IMAGE_REPORT_URI},
                {ReportTypes.MultiImage, MULTI_IMAGE_REPORT_URI},
            };

            _supportedStyles = new Dictionary<ReportStyles, Tuple<string, string, string>>
            {
                {ReportStyles.Default, new Tuple<string, string, string>(DEFAULT_STYLE_URI, DEFAULT_HEADER_URI, DEFAULT_FOOTER_URI)},
                {ReportStyles.DICOM, new Tuple<string, string, string>(DICOM_STYLE_URI, DICOM_HEADER_URI, DICOM_FOOTER_URI)}
            };
        }

        private static IReportDocument GetTemplate(ReportTypes reportType, ReportStyles reportStyle)
        {
            // Loads the report XAML again on each call, giving a fresh document. The dictionary
            // must hold a ReportDocument keyed by the enum name of reportType, or
            // FenterixReportException is thrown. An unknown reportType throws KeyNotFoundException.
            if (Load<ResourceDictionary>(_supportedTypes[reportType])[reportType.ToString()] is Evvovik.Sidexis.Presentation.Common.Reporting.ReportDocument report)
            {
                ReportFormatStyleData style;

                // The check and the add run under one lock, so two threads cannot both miss and
                // then both call Add, which would throw on the duplicate key. The style loads
                // inside the lock, so concurrent callers wait for it. If Load throws, nothing is
                // cached and the next call tries again.
                lock (_lock)
                {
                    // Try to query from dictionary cache
                    if (!_styles.TryGetValue(reportStyle, out style))
                    {
                        // A style with no entry throws KeyNotFoundException here, before anything
                        // is cached.
                        var resources = _supportedStyles[reportStyle];
                        _styles.Add(reportStyle, new ReportFormatStyleData(reportStyle, Load<ResourceDictionary>(resources.Item1), resources.Item2, resources.Item3));
                        style = _styles[reportStyle];
                    }
                }

                // The lambdas capture style, so each header or footer instance loads from its path
                // when the document asks for it, not now.
                report.Header.CreateInstance = () => { return CreateUserControlInstanceWithStyle(style.Header, style.Style); };
                report.Footer.CreateInstance = () => { return CreateUserControlInstanceWithStyle(style.Footer, style.Style); };

                // The same dictionary object is merged into both the document and its content.
                report.Resources.MergedDictionaries.Add(style.Style);
                report.Content.Resources.MergedDictionaries.Add(style.Style);

                return report;
            }
            else
            {
                throw new FenterixReportException();
            }
        }

        /// <summary>
        /// Merges the shared style into the control's own resources, so the control's elements
        /// resolve style keys locally.
        /// </summary>
        private static UserControl CreateUserControlInstanceWithStyle(string uri, ResourceDictionary style)
        {
            UserControl userControl = Load<UserControl>(uri);
            userControl.Resources.MergedDictionaries.Add(style);
            return userControl;
        }

        /// <summary>
        /// Loads a relative XAML resource and requires its root to be a T. A different root type
        /// throws FenterixReportException, so Load never returns null.
        /// </summary>
        private static T Load<T>(string sourceUri) where T : class
        {
            if (Application.LoadComponent(new Uri(sourceUri, UriKind.Relative)) is T result)
            {
                return result;
            }
            else
            {
                throw new FenterixReportException();
            }
        }

        /// <inheritdoc />
        public IReportDocument GetTemplate(object typeId, object styleId)
        {
            // Boxed enums are checked by type first. A null typeId or styleId also fails the is
            // test and gets this exception, with an empty value in the message. Values that pass
            // the type check but have no table entry still throw KeyNotFoundException in the
            // private overload.
            if (typeId is ReportTypes == false)
                throw new FenterixNotSupportedException($"Report for type {typeId} not found!");
            if (styleId is ReportStyles == false)
                throw new FenterixNotSupportedException($"Unsupported style {styleId}");

            return GetTemplate((ReportTypes)typeId, (ReportStyles)styleId);
        }
    }
}
