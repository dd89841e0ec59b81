/*
 * Exposes a shell dialog through the API's dialog interface, forwarding Show and Close unchanged
 * to the wrapped dialog.
 */
using VelnoLin.Shell.Contracts.Dialog;
using Evvovik.Api.Common.V2.Shell;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class DialogWrapper : Evvovik.Api.Common.V2.Shell.IDialog
    {
        private readonly VelnoLin.Shell.Contracts.Dialog.IDialog _fenterixDialog;

        public DialogWrapper(VelnoLin.Shell.Contracts.Dialog.IDialog fenterixDialog)
        {
            _fenterixDialog = fenterixDialog;
        }

        public void Show()
        {
            _fenterixDialog.Show();
        }

        public void Close()
        {
            _fenterixDialog.Close();
        }
    }
}
