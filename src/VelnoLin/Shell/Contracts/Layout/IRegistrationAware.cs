// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    public interface IRegistrationAware
    {
        /// <summary>
        /// Callback pair around a view's registration; unregistering also passes saveConfiguration.
        /// </summary>
        void OnRegistered();

        void OnUnregistered(bool saveConfiguration);
    }
}
