namespace Startup
{
  internal class Bootstrapper
  {
    /// <summary>
    /// Has an empty body, so every call to it does nothing and can be removed without changing
    /// behaviour.
    /// </summary>
    internal static void Initialize()
    {
    }
  }
}
