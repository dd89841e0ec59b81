using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Diagnosis
{
    /// <summary>
    /// A model for a finding text snippet.
    /// </summary>
    public class FindingTextSnippetViewModel
    {
        /// <summary>
        /// Gets/sets the text snippet's title; displayed on the button.
        /// </summary>
        public string ButtonTitle { get; set; }

        /// <summary>
        /// Gets/sets the button command.
        /// </summary>
        public IFenterixUICommand ButtonCommand { get; set; }
    }
}
