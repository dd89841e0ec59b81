using System;

namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// Disposing the controller releases the floating window registration.
    /// </summary>
    public interface IFloatingWindowController : IDisposable
    {
        bool IsOpen { get; set; }
    }
}
