namespace Evvovik.ImportModule.Helper
{
    /// <summary>
    /// The texts of the warning shown over the main window while files that cannot be imported are dragged over it;
    /// an empty message hides the warning.
    /// </summary>
    public class ImportWarningViewModel
    {
        public string Header { get; set; }

        public string Message { get; set; }

        public string Footer { get; set; }
    }
}
