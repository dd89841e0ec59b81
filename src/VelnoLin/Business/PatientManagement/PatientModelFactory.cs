/*
 * Hands out patient models for compact DTOs and keeps a pool of weak references keyed by Guid, so
 * a live model that equals the DTO is returned instead of a new one. Full DTOs are converted to
 * compact form first. All pool work runs under a lock on the list. Entries whose models were
 * collected are pruned after 500 such entries are met during lookups, or once 60 seconds have
 * passed since the last prune.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;

namespace VelnoLin.Business.PatientManagement
{
    public class PatientModelFactory : IPatientModelFactory
    {
        public PatientModelFactory(
            System.Func<IPatientManager> patientManagerFactory,
            IUserManager userManager)
        {
            _itemPool = new System.Collections.Generic.List<(System.Guid Guid, System.WeakReference<PatientModel> Reference)>();
            // The timer starts here, so a time-based prune happens only on a call at least 60
            // seconds after construction or after the last prune.
            _lastItemPoolCleanup = System.Diagnostics.Stopwatch.StartNew();
            _patientManagerFactory = patientManagerFactory;
            _userManager = userManager;
        }

        private readonly System.Diagnostics.Stopwatch _lastItemPoolCleanup;
        private readonly System.Collections.Generic.List<(System.Guid Guid, System.WeakReference<PatientModel> Reference)> _itemPool;
        /// <summary>
        /// Counts entries with the requested Guid whose model was already collected; it is reset on
        /// every prune.
        /// </summary>
        private int _itemPoolDirtyCounter;
        private System.Func<IPatientManager> _patientManagerFactory;
        private IUserManager _userManager;
        private IPatientManager _patientManager;

        public IPatientModel GetModel(VelnoLin.Data.Dto.PatientDto dto) => GetModel(Extensions.ToCompactDto(dto));

        public IPatientModel GetModel(PatientCompactDto dto)
        {
            // The lock covers lazy manager creation, pruning, lookup and insertion together.
            lock (_itemPool)
            {
                PatientModel item = null;
                System.Guid validGuid = System.Guid.Empty;
                System.WeakReference<PatientModel> itemReference = null;
                PatientModel model;

                if (_patientManager is null)
                {
                    _patientManager = _patientManagerFactory();
                }

                // If pool has enough dirty entries, remove the collected entries
                if (_itemPoolDirtyCounter >= 500)
                {
                    _itemPoolDirtyCounter = 0;
                    _itemPool.RemoveAll(entry => !entry.Reference.TryGetTarget(out _));
                    _lastItemPoolCleanup.Restart();
                }
                else if (_lastItemPoolCleanup.ElapsedMilliseconds >= 60000)
                {
                    // This branch prunes on elapsed time even when fewer than 500 dead entries
                    // were counted.
                    _itemPoolDirtyCounter = 0;
                    _itemPool.RemoveAll(entry => !entry.Reference.TryGetTarget(out _));
                    _lastItemPoolCleanup.Restart();
                }

                if (_itemPool.Count > 0)
                {
                    foreach (var entry in _itemPool)
                    {
                        validGuid = entry.Guid;
                        itemReference = entry.Reference;

                        if (validGuid != dto.Guid)
                            continue;

                        if (!itemReference.TryGetTarget(out item))
                        {
                            // The dead entry stays in the list until the next prune.
                            _itemPoolDirtyCounter++;
                            continue;
                        }

                        // A live model with the same Guid that does not equal the DTO is skipped,
                        // so several entries can share one Guid.
                        if (item.Equals(dto))
                            return item;
                    }
                }

                model = new PatientModel(dto, _patientManager, _userManager);
                // Inserting at index 0 puts the newest model for a Guid ahead of older ones in the
                // search.
                _itemPool.Insert(0, (Guid: dto.Guid, Reference: new System.WeakReference<PatientModel>(model)));
                return model;
            }
        }

    }
}
