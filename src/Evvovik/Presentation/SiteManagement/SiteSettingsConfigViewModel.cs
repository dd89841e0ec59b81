using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using VelnoLin.Presentation.Common;
using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.SiteManagement.Contracts;

namespace Evvovik.Presentation.SiteManagement
{
    /// <summary>
    /// The site page of the settings: the header's four rows as the site's format holds them (rows parted by [CRLF],
    /// each a run of directives such as [NAME] and plain text), and the directives that a row can take. A row that the
    /// view sets is written back into the format and marks the page modified.
    /// </summary>
    public class SiteSettingsConfigViewModel : ViewModelBase<ISiteSettingsConfigModel>, ISiteSettingsConfigViewModel
    {
        private const string LineBreak = "[CRLF]";

        private static readonly Regex LineBreaks = new Regex(Regex.Escape(LineBreak), RegexOptions.IgnoreCase);

        private readonly ObservableCollection<HeaderInfoComponent>[] _rows = Enumerable.Range(0, 4)
            .Select(i => new ObservableCollection<HeaderInfoComponent>()).ToArray();

        /// <summary>
        /// The directives of the site formatter but for the line break.
        /// </summary>
        public ObservableCollection<HeaderInfoComponent> HeaderBaseComponents { get; } = new ObservableCollection<HeaderInfoComponent>(
            new[] { "NAME", "ADDNAME", "STREET", "ZIP", "CITY", "COUNTRY", "TELEPHONE", "FAX", "EMAIL", "WEB" }
                .Select(directive => new HeaderInfoComponent("[" + directive + "]")));

        public ObservableCollection<HeaderInfoComponent> Row0
        {
            get { return _rows[0]; }
            set { SetRow(0, value); }
        }

        public ObservableCollection<HeaderInfoComponent> Row1
        {
            get { return _rows[1]; }
            set { SetRow(1, value); }
        }

        public ObservableCollection<HeaderInfoComponent> Row2
        {
            get { return _rows[2]; }
            set { SetRow(2, value); }
        }

        public ObservableCollection<HeaderInfoComponent> Row3
        {
            get { return _rows[3]; }
            set { SetRow(3, value); }
        }

        protected override void ModelChanged(ISiteSettingsConfigModel oldModel, ISiteSettingsConfigModel newModel)
        {
            // The fourth row keeps any further lines with their breaks, so that writing the rows back loses none.
            var lines = LineBreaks.Split(newModel?.SiteConfiguration.Format ?? string.Empty, _rows.Length);
            for (var i = 0; i < _rows.Length; i++)
            {
                _rows[i] = new ObservableCollection<HeaderInfoComponent>(i < lines.Length
                    ? Regex.Split(lines[i], @"(\[[^\]]*\])").Where(part => part.Length > 0).Select(part => new HeaderInfoComponent(part))
                    : Enumerable.Empty<HeaderInfoComponent>());
                RaisePropertyChanged("Row" + i);
            }
        }

        private void SetRow(int index, ObservableCollection<HeaderInfoComponent> row)
        {
            _rows[index] = row;
            // Empty rows at the end are dropped, so a header without rows keeps the formatter's standard layout.
            var format = string.Join(LineBreak, _rows.Select(r => string.Concat(r.Select(component => component.FormatText))));
            while (format.EndsWith(LineBreak, StringComparison.Ordinal))
            {
                format = format.Substring(0, format.Length - LineBreak.Length);
            }

            Model.SiteConfiguration.Format = format;
            Model.Content.IsModified = true;
            RaisePropertyChanged("Row" + index);
        }
    }
}
