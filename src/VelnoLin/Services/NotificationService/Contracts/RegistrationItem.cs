using System;

namespace VelnoLin.Services.NotificationService.Contracts
{
    /// <summary>
    /// The handle of a registration that holds nothing to release.
    /// </summary>
    public class RegistrationItem : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
