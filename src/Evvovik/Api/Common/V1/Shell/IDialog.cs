/*
 * Small handle to show and close a dialog, as returned by CreateModalDialog.
 */
namespace Evvovik.Api.Common.V1.Shell
{
    public interface IDialog
    {
        void Show();

        void Close();
    }
}
