/*
 * Contract for tracking active client ids: it marks one active with an initial counter value,
 * reports newly inactive ones and clears entries.
 */
using System.Collections.Generic;

namespace VelnoLin.Data.Management.Contracts
{
        public interface IActiveClientsStorageService
        {
                IList<string> GetNewInactiveClients();

                bool SetAsActive(string clientId, int initialCounterValue);

                void CleanupActiveClientsList();

                void RemoveAllClients();
        }
}
