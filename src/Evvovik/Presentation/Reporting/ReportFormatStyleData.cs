/*
 * Immutable bundle for one report style: its id, the loaded style ResourceDictionary, and the
 * header and footer as resource paths that ReportTemplateProvider loads only when needed.
 */
using VelnoLin.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using System.Windows;

namespace Evvovik.Presentation.Reporting
{
    internal sealed class ReportFormatStyleData
    {
        public ReportStyles Id { get; }

        /// <summary>
        /// Name is the enum member name of Id.
        /// </summary>
        public string Name => Id.ToString();

        public ResourceDictionary Style { get; }

        public string Header { get; }

        public string Footer { get; }

        public ReportFormatStyleData(ReportStyles id, ResourceDictionary style, string header, string footer)
        {
            Id = id;
            Style = style;
            Header = header;
            Footer = footer;
        }
    }
}
