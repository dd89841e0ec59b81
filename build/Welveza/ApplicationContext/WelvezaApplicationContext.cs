using Evvovik.Sidexis.Business.Common.Contracts.Welveza;

namespace WELVEZA.ApplicationContext;

/// <summary>
/// Represents the application context for WELVEZA application.
/// </summary>
public class WelvezaApplicationContext : IApplicationContext
{
    /// <inheritdoc />
    public bool IsWelvezaApplicationContext => true;
}
