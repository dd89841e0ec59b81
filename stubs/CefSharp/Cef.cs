// A plain stand-in for CefSharp (Chromium embedded in .NET), written from its callers in this tree. There is no
// browser engine here: Cef.Initialize only records that it ran, no page is loaded and no script runs (a frame answers
// every script with an unsuccessful JavascriptResponse). It lets the callers run; the web pages are not shown.
namespace CefSharp
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// The process-wide browser engine.
    /// </summary>
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public class CefSettings
    {
        public int RemoteDebuggingPort { get; set; }
    }

    public enum CefState
    {
        Default,
        Enabled,
        Disabled,
    }

    public class BrowserSettings
    {
        public CefState CaretBrowsing { get; set; }

        public CefState Databases { get; set; }

        public CefState FileAccessFromFileUrls { get; set; }

        public CefState JavascriptAccessClipboard { get; set; }

        public CefState JavascriptCloseWindows { get; set; }

        public CefState JavascriptOpenWindows { get; set; }

        public CefState JavascriptDomPaste { get; set; }

        public CefState LocalStorage { get; set; }

        public CefState Plugins { get; set; }

        public CefState WebSecurity { get; set; }
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
    }

    public interface IFrame
    {
        bool IsMain { get; }

        Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null);
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public object Result { get; set; }
    }

    public enum CefErrorCode
    {
        Failed = -2,
        Aborted = -3,
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IFrame frame, CefErrorCode errorCode)
        {
            Frame = frame;
            ErrorCode = errorCode;
        }

        public IFrame Frame { get; }

        public CefErrorCode ErrorCode { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; }
    }
}
