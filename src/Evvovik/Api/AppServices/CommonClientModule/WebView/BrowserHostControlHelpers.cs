/*
 * Extension methods that evaluate script in a CEF frame. One reports whether the page's focused
 * element takes text input, which BrowserHostControl uses to decide whether to swallow keys. The
 * other calls the page-defined sidexis4CleanupFunction with a configured timeout and only logs the
 * outcome.
 */
namespace Evvovik.Api.AppServices.CommonClientModule.WebView
{
  using System;
  using CefSharp;
  using VelnoLin.Tools.Extensions.Logging.Contracts;

  public static class BrowserHostControlHelpers
  {
    private static readonly ILogger _log = VelnoLin.Tools.Extensions.Logging.LoggerService.GetInstance().GetLogger(typeof(BrowserHostControlHelpers));

    /// <summary>
    /// Throws ArgumentException on a null frame.
    /// </summary>
    public static bool ActiveElementAcceptsTextInput(this IFrame frame)
    {
      if (frame == null)
        throw new ArgumentException("An IFrame instance is required.", nameof(frame));

      // True for a focused textarea, or for an input whose lowercased type attribute is text,
      // email, password, tel, number, range, search or url. So type="Email" counts, while an input
      // with no type attribute, a checkbox, or no focused element gives false.
      var task = frame.EvaluateScriptAsync(@"(function ()
                    {
                        var isText = false;
                        var activeElement = document.activeElement;
                        if (activeElement) {
                            if (activeElement.tagName.toLowerCase() === 'textarea') {
                                isText = true;
                            } else {
                                if (activeElement.tagName.toLowerCase() === 'input') {
                                    if (activeElement.hasAttribute('type')) {
                                        var inputType = activeElement.getAttribute('type').toLowerCase();
                                        if (inputType === 'text' || inputType === 'email' || inputType === 'password' || inputType === 'tel' || inputType === 'number' || inputType === 'range' || inputType === 'search' || inputType === 'url') {
                                            isText = true;
                                        }
                                    }
                                }
                            }
                        }
                        return isText;
                    })();");

      // Blocks the calling thread until the script finishes.
      var response = task.Result;
      if (response.Success == false)
      {
        // A failed evaluation surfaces as a plain Exception carrying CEF's message.
        throw new Exception(response.Message);
      }

      return (bool)response.Result;
    }

    /// <summary>
    /// Contains no await, so the body runs synchronously on the caller's thread, and .Result below
    /// blocks that thread for up to the timeout.
    /// </summary>
    public static async void TriggerCleanupMethod(this IFrame frame)
    {
      _log.Info("Trying to trigger cleanup function...");

      if (frame == null)
      {
        throw new ArgumentException("An IFrame instance is required.", nameof(frame));
      }

      JavascriptResponse response = null;
      // Timeout in milliseconds, read from configuration and applied to the script evaluation.
      var timeout = Configuration.BrowserExitNotificationConfiguration.GetTimeout();

      try
      {
        // Logs through window.sidexis4.logMessage on ClientContextExtensions, then calls the
        // page's sidexis4CleanupFunction; if the page defines no such function the call fails and
        // is reported as a warning below. Doubled braces produce literal braces in the
        // interpolated string.
        response = frame.EvaluateScriptAsync($@"(function ()
                    {{                                        
                            window.sidexis4.logMessage('Info', 'MainHtml', 'Triggering cleanup function');
                            sidexis4CleanupFunction();
                    }})();", TimeSpan.FromMilliseconds(timeout))?.Result;
      }
      catch (Exception e)
      {
        // An exception here leaves response null, which the check below also reports.
        _log.Error($"Exception triggering cleanup function with timeout {timeout} msec: {e}");
      }

      if ((response == null) || (response.Success == false))
      {
        _log.Warn($"Error triggering cleanup function with timeout {timeout} msec: {response?.Message}");
      }
      else
      {
        _log.Info($"Succesfully triggered cleanup function with timeout {timeout} msec");
      }
    }
  }
}
