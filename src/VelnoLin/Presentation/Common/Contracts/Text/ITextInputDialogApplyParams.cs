/*
 * Holds one readable and writable Text value for a text input dialog to apply.
 */
namespace VelnoLin.Presentation.Common.Contracts.Text
{
    public interface ITextInputDialogApplyParams
    {
        string Text { get; set; }
    }
}
