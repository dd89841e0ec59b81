/*
 * Carries the text the user entered in a text input dialog.
 */
using VelnoLin.Presentation.Common.Contracts.Text;

namespace VelnoLin.Presentation.Common.Text
{
    public class TextInputDialogApplyParams : ITextInputDialogApplyParams
    {
        /// <summary>
        /// User input
        /// </summary>
        public string Text { get; set; }
    }
}
