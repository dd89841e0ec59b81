/*
 * Keeps one IDataRepository given at construction and makes it available to code in the same
 * assembly.
 */
using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.DeviceManagement
{
    public class DeviceServiceRepoFactory
    {
        private readonly IDataRepository _dataRepository;

        public DeviceServiceRepoFactory(IDataRepository dataRepository)
        {
            _dataRepository = dataRepository;
        }

        /// <summary>
        /// Creates nothing: each call returns the constructor's instance, or null if null was
        /// passed, since nothing checks it.
        /// </summary>
        internal IDataRepository GetRepository()
        {
            return _dataRepository;
        }
    }
}
