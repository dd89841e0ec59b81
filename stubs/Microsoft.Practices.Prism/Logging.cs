// Stand-in for Prism 4's logging contract (Microsoft.Practices.Prism.Logging): the interface that the bootstrapper and
// the module initializer write to, and its category and priority. The program hands in its own implementation.
namespace Microsoft.Practices.Prism.Logging
{
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }
}
