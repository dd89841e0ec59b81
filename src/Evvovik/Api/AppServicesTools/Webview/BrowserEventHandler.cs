using System.Windows;

namespace Evvovik.Api.AppServicesTools.Webview
{
    /// <summary>
    /// Handlers for the embedded browser of the device views.
    /// </summary>
    public static class BrowserEventHandler
    {
        /// <summary>
        /// Files dropped from outside would make the browser navigate to them, so such a drop is
        /// swallowed; a drag inside the page (swapping images between viewboxes) carries no files and
        /// passes on to the page.
        /// </summary>
        public static void PreventFileDropButAllowViewboxImageSwap(object sender, DragEventArgs e)
        {
            if (e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }
    }
}
