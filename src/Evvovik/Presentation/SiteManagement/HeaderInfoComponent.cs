using System;

namespace Evvovik.Presentation.SiteManagement
{
    /// <summary>
    /// Informationen zu einem HeaderInfo-Bauteil (z.B. Praxisname, Adresse, ...)
    /// </summary>
    public class HeaderInfoComponent
    {
        /// <summary>
        /// Informationen zu einem HeaderInfo-Bauteil (z.B. Praxisname, Adresse, ...)
        /// </summary>
        public HeaderInfoComponent(string formatText)
        {
            FormatText = formatText;
            // Only leading and trailing brackets are removed, so "[Name]" gives "Name" while inner
            // brackets stay; a null formatText throws here.
            DisplayText = formatText.Trim(new char[] { '[', ']' });
            // Every instance gets a fresh Id, so two components with the same text are still told
            // apart by Id.
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Informationen zu einem HeaderInfo-Bauteil (z.B. Praxisname, Adresse, ...)
        /// </summary>
        public HeaderInfoComponent(string displayText, string formatText)
        {
            // No check ties DisplayText to FormatText, unlike the single-text constructor.
            DisplayText = displayText;
            FormatText = formatText;
            Id = Guid.NewGuid();
        }

        public string DisplayText { get; set; }

        public string FormatText { get; set; }

        public Guid Id { get; set; }
    }
}
