/*
 * Locks a patient and then its related media and sessions, and returns one handle that releases
 * both. The patient lock is taken first, the assets are looked up on a worker task, and their
 * locks are taken last. If any step fails before the handle is returned, the locks already
 * acquired are disposed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.PatientManagement
	{
	public sealed partial class PatientManager : IPatientManager
		{
		/// <summary>
		/// The patient lock is taken before the asset lookup, so the media and sessions are read
		/// while the patient is held.
		/// </summary>
		public async Task<IDisposable> Lock(PatientCompactDto dto, LockLevel lockLevel, CancellationToken cancellationToken)
			{
			var locks = new LockHolder();

			locks.patientLock = await _locker.AcquireAsync(new LockRequest(dto.Guid, lockLevel, LockType.Patient, null), cancellationToken)
				.ConfigureAwait(false);

			try
				{
				cancellationToken.ThrowIfCancellationRequested();

				var assets = await GetRelatedAssetsAsync(dto, cancellationToken)
					.ConfigureAwait(false);

				locks.assetsLock = await AcquireAssetLocksAsync(dto, assets, lockLevel, cancellationToken)
					.ConfigureAwait(false);

				try
					{
					return new DisposableHandle(locks.ReleaseLocks);
					}
				catch
					{
					locks.assetsLock.Dispose();
					throw;
					}
				}
			catch
				{
				// Frees the patient lock if cancellation, lookup or asset locking throws, so a
				// failed call leaves nothing held.
				locks.patientLock.Dispose();
				throw;
				}
			}

		private async Task<Assets> GetRelatedAssetsAsync(PatientCompactDto dto, CancellationToken cancellationToken)
			{
			// Runs both blocking queries off the caller's thread and checks for cancellation
			// before each one.
			return await Task.Run(() =>
						{
						cancellationToken.ThrowIfCancellationRequested();

						var media = _mediaQueryDataService.GetAllFromPatientByKey(dto.Key, 0, 0, true);

						cancellationToken.ThrowIfCancellationRequested();

						var sessions = _mediaSessionDataService.GetAllByPatientGuid(dto.Guid, 0, 0, true);

						return new Assets
								{
								Sessions = sessions.ToArray(),
								Media = media.ToArray()
								};
						}, cancellationToken)
				.WaitAsync(-1, cancellationToken)
				.ConfigureAwait(false);
			}

		/// <summary>
		/// The patient and asset locks that <see cref="Lock"/> holds; releasing frees the assets first.
		/// </summary>
		private sealed class LockHolder
			{
			public ILockContainer patientLock;
			public ILockContainer assetsLock;

			public void ReleaseLocks()
				{
				// Releases in reverse order of acquisition, so the assets are freed before the
				// patient.
				assetsLock?.Dispose();
				patientLock?.Dispose();
				}
			}
		}
	}
