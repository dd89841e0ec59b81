using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.DeviceManagement
{
    /// <summary>
    /// Tool for centralized creation with remote device repository interface objects.
    /// </summary>
    public class DeviceServiceRepositoryFactory
    {
        private readonly IDataRepository _dataRepository;

        /// <summary>
        /// Creates a new instance of an <see cref="DeviceServiceRepositoryFactory"/> object.
        /// </summary>
        public DeviceServiceRepositoryFactory(IDataRepository dataRepository)
        {
            // Stored as given with no null check, so a null argument is returned later by
            // GetRepository.
            _dataRepository = dataRepository;
        }

        /// <summary>
        /// Returns the same instance on every call, and only code in this assembly can reach it.
        /// </summary>
        internal IDataRepository GetRepository() => _dataRepository;
    }
}
