extern alias aspnetcore;
using VelnoLin.Api.DeviceService.V2.Types;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Management;
using System;
using System.Linq;
using System.Threading;
using System.Net;
using aspnetcore::System.Web.Http;
using Newtonsoft.Json;

namespace VelnoLin.Data.DeviceManagement
{
    /// <summary>
    /// Handles device management functionality
    /// </summary>
	public partial class DeviceService : ApiController, IDeviceServiceInternal, IDeviceService
	{
        // HardwareComponent

        /// <summary>
        /// Gets component information.
        /// </summary>
        /// <param name="name">Name of component to fetch.</param>
        /// <returns>The component with the given name.</returns>
		[HttpGet]
		[Route("hardwareComponent/name/{name}")]
		[ActionName(nameof(TryGetHardwareComponentByName))]
		public HardwareComponentInfo TryGetHardwareComponentByName(string name)
		{
			// Blank or null names return null without taking the lock or touching the repository.
			if (string.IsNullOrWhiteSpace(name))
				return null;

			return _lock.Read(() =>
			{
				// The map context is disposed before the read lock is released, so mapping never
				// runs outside the lock.
				using (var mapContext = MapContext.Start(_specializedRepository))
				{
					return _specializedRepository.TryGetHardwareComponentByName(name)?.Map(mapContext);
				}
			});
		}

        /// <summary>
        /// Add hardware component info.
        /// </summary>
        /// <param name="hardwareComponent">Hardware component info to add.</param>
        /// <returns>The newly created hardware component info.</returns>
        [HttpPost]
		[Route("hardwareComponent")]
		[ActionName(nameof(AddHardwareComponent))]
		public HardwareComponentInfo AddHardwareComponent(NewHardwareComponentInfo hardwareComponent)
		{
			return _lock.Write(() =>
			{
				// Validation happens inside the write lock, so a rejected request throws before
				// anything is inserted and leaves the repository unchanged.
				AssertHwComponentBaseValues(hardwareComponent.Name, hardwareComponent.SerialNumber);

				// Only the request's fields are copied into the new record; the stored component gets
				// its id from Insert, and Map turns the result back into the returned info.
				return _dataRepository.Insert(hardwareComponent.Map()).Map(MapContext.Start(_specializedRepository));
			});
		}

        /// <summary>
        /// Update hardware component info.
        /// </summary>
        /// <param name="hardwareComponent">Hardware component to update.</param>
        /// <param name="hardwareComponentInfo">Hardware component info to update</param>
		[HttpPut]
		[Route("hardwareComponent/{hardwareComponent}")]
		[ActionName(nameof(UpdateHardwareComponent))]
		public void UpdateHardwareComponent(Guid hardwareComponent, UpdateHardwareComponentInfo hardwareComponentInfo)
		{
			_lock.Write(() =>
			{
				var hardwareComponentDto = TryGetByGuid<HardwareComponentSlimDto>(hardwareComponent);

				if (hardwareComponentDto == null)
					throw this.HttpException(HttpStatusCode.NotFound, $"A hardware component with id '{hardwareComponent}' could not be found.");

                // Every field of the request overwrites the stored one, so a null value in the
                // request clears the stored value.
                hardwareComponentDto.Name = hardwareComponentInfo.Name;
                hardwareComponentDto.SerialNumber = hardwareComponentInfo.SerialNumber;

				_dataRepository.Update(hardwareComponentDto);
			});
		}

		/// <summary>
		/// Throws 400 BadRequest for a null, empty or whitespace-only name or serial number; those
		/// two checks come first, so the duplicate lookup only ever sees a non-blank name.
		/// </summary>
		private void AssertHwComponentBaseValues(string name, string serialNumber)
		{
			if (string.IsNullOrWhiteSpace(name))
				throw this.HttpException(HttpStatusCode.BadRequest, $"Name must not be empty.");

			if (string.IsNullOrWhiteSpace(serialNumber))
				throw this.HttpException(HttpStatusCode.BadRequest, $"SerialNumber must not be empty.");

			// The name lookup runs inside the same write lock as the insert that follows, so no
			// other writer can add a component with this name between the check and the insert. A
			// duplicate name is answered with 417 ExpectationFailed rather than 409.
			if (TryGetHardwareComponentByName(name) is not null)
				throw this.HttpException(HttpStatusCode.ExpectationFailed, $"A hardware component with name '{name}' is already present.");
		}

        /// <summary>
        /// Delete the hardware component.
        /// </summary>
        /// <param name="hardwareComponent">Hardware component to delete.</param>
        [HttpDelete]
		[Route("hardwareComponent/{hardwareComponent}")]
		[ActionName(nameof(DeleteHardwareComponent))]
		public void DeleteHardwareComponent(Guid hardwareComponent)
		{
			_lock.Write(() =>
			{
				// Soft delete only: the record stays in the repository, which is what lets the
				// undelete endpoint restore it.
				return Delete<HardwareComponentSlimDto>(hardwareComponent);
			});
		}

		[HttpPost]
		[Route("hardwareComponent/undelete")]
		[ActionName(nameof(DeleteHardwareComponent))]
		public void UndeleteHardwareComponent([FromBody] Guid hardwareComponent)
		{
			_lock.Write(() =>
			{
				var hardwareComponentDto = TryGetByGuid<HardwareComponentSlimDto>(hardwareComponent);

				if (hardwareComponentDto == null)
					throw this.HttpException(HttpStatusCode.NotFound, $"A hardware component with id '{hardwareComponent}' could not be found.");

				// Only the deleted flag is reset; all other fields keep the values they had when
				// the component was deleted.
				hardwareComponentDto.IsDeleted = false;

				_dataRepository.Update(hardwareComponentDto);
				return hardwareComponentDto;
			});
		}

        // HardwareSet

        /// <summary>
        /// Enumerates all device sets in the permanent record.
        /// </summary>
        /// <returns>All hardware sets in the permanent record.</returns>
        [HttpGet]
		[Route("hardwareSet")]
		[ActionName(nameof(GetHardwareSets))]
        public HardwareSetInfo[] GetHardwareSets(bool includeDeleted = false)
		{
			return _lock.Read(() =>
			{
				using (var mapContext = MapContext.Start(_specializedRepository))
				{
					// Every set that GetAll returns is mapped; includeDeleted is passed to Map, which
					// decides whether deleted entries of the set are included.
					return _specializedRepository.GetAll<HardwareSetSlimDto>(includeDeleted).Select(hwSet => hwSet.Map(mapContext, includeDeleted)).ToArray();
				}
			});
		}

        /// <summary>
        /// Gets the hardware set with the given name.
        /// </summary>
        /// <param name="name">Hardware set to fetch.</param>
        /// <returns>The hardware set with the given name.</returns>
		[HttpGet]
		[Route("hardwareSet/name/{name}")]
		[ActionName(nameof(TryGetHardwareSetByName))]
		public HardwareSetInfo TryGetHardwareSetByName(string name)
		{
			// Same blank-name rule as for components: null is returned instead of an error.
			if (string.IsNullOrWhiteSpace(name))
				return null;

			return _lock.Read(() =>
			{
				using (var mapContext = MapContext.Start(_specializedRepository))
				{
					return _specializedRepository.TryGetHardwareSetByName(name)?.Map(mapContext);
				}
			});
		}

        /// <summary>
        /// Adds the hardware set info to the repository.
        /// </summary>
        /// <param name="hardwareSet">Hardware set info to add. <see cref="HardwareSetInfo.Components"/> will be ignored by this method.</param>
        /// <returns>The newly added hardware set info.</returns>
        [HttpPost]
		[Route("hardwareSet")]
		[ActionName(nameof(AddHardwareSet))]
		public HardwareSetInfo AddHardwareSet(NewHardwareSetInfo hardwareSet)
		{
			return _lock.Write(() =>
			{
				// All Components will be ignored and need to be added manually using their respective endpoints.
				var deviceId = hardwareSet.Device == Guid.Empty ? (int?)null : GetByGuid<DeviceSlimDto>(hardwareSet.Device).Key;
				return _dataRepository.Insert(hardwareSet.Map(deviceId)).Map(MapContext.Start(_specializedRepository));
			});
		}

        /// <summary>
        /// Update hardware set info.
        /// </summary>
        /// <param name="hardwareSet">Hardware set to update.</param>
        /// <param name="hardwareSetInfo">Hardware set info to update</param>
		[HttpPut]
		[Route("hardwareSet/{hardwareSet}")]
		[ActionName(nameof(UpdateHardwareSet))]
		public void UpdateHardwareSet(Guid hardwareSet, UpdateHardwareSetInfo hardwareSetInfo)
		{
			_lock.Write(() =>
			{
				var hardwareSetResult = TryGetByGuid<HardwareSetSlimDto>(hardwareSet);

				if (hardwareSetResult == null)
					throw this.HttpException(HttpStatusCode.NotFound, $"A hardware set with id '{hardwareSet}' could not be found.");

				// As with components, the request's field replaces the stored one; the device and
				// the components are left untouched.
				hardwareSetResult.Name = hardwareSetInfo.Name;

				_dataRepository.Update(hardwareSetResult);
			});
		}

        /// <summary>
        /// Delete a hardware set.
        /// </summary>
        /// <param name="hardwareSet">The hardware set to delete.</param>
        [HttpDelete]
		[Route("hardwareSet/{hardwareSet}")]
		[ActionName(nameof(DeleteHardwareSet))]
		public void DeleteHardwareSet(Guid hardwareSet)
		{
            _lock.Write(() =>
            {
                // A soft delete, reversible through UndeleteHardwareSet.
                Delete<HardwareSetSlimDto>(hardwareSet);
            });
        }


		[HttpPost]
		[Route("hardwareSet/undelete")]
		[ActionName(nameof(UndeleteHardwareSet))]
		public void UndeleteHardwareSet([FromBody] Guid hardwareSet)
		{
			_lock.Write(() =>
			{
				var hardwareSetDto = TryGetByGuid<HardwareSetSlimDto>(hardwareSet);

				if (hardwareSetDto == null)
					throw this.HttpException(HttpStatusCode.NotFound, $"A hardware set with id '{hardwareSet}' could not be found.");

				// Clearing the flag restores only the set itself.
				hardwareSetDto.IsDeleted = false;

				_dataRepository.Update(hardwareSetDto);
			});
		}

		/// <summary>
		/// Marks the set as deleted and saves it first, then applies the same cascade to every
		/// quality check loaded for that set, so the checks are removed along with it.
		/// </summary>
		private void DeleteCascaded(HardwareSetSlimDto hardwareSetDto)
		{
			// Mark the hardware set itself as deleted to make the sync-mechanism recognize devices marked as deleted.
			hardwareSetDto.MarkAsDeleted(DateTime.Now);
			_dataRepository.Save(hardwareSetDto);

			// Quality checks are loaded only after the set itself has been saved as deleted.
			foreach (var qualityCheckDto in _specializedRepository.LoadQualityChecks(hardwareSetDto))
			{
				DeleteCascaded(qualityCheckDto);
			}
		}

		/// <summary>
		/// Holds one property name and the value it is compared with.
		/// </summary>
		internal class QueryToken
		{
			internal string Property { get; set; }
			internal object Value { get; set; }

			internal QueryToken(string property, object value)
			{
				Property = property;
				Value = value;
			}
		}
	}
}
