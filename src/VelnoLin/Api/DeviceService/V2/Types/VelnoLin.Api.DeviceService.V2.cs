using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.ComponentModel;
using System.Security.Cryptography;

namespace VelnoLin.Api.DeviceService.V2.Types
{
    /// <summary>Provides access to the top level objects managed by the Acceptance Testing Service (ATS).</summary>
    public interface IDeviceService
    {
        /// <summary>
        ///   Retrieves a device by UID.
        /// </summary>
        /// <param name="deviceUid">The UID of the device to retrieve.</param>
        /// <returns>The requested device, or <code>null</code> if the device does not exist.</returns>
        DeviceInfo TryGetDeviceByUid(string deviceUid);

        /// <summary>
        ///   Retrieves a device instance.
        /// </summary>
        /// <param name="guid">The GUID of the device instance to retrieve.</param>
        /// <returns>The requested device instance, or <code>null</code> if the device instance does not exist.</returns>
        DeviceInfo TryGetDeviceByGuid(global::System.Guid guid);

        /// <summary>
        ///   Retrieves all devices.
        /// </summary>
        /// <param name="deviceTypeFilter">(optional) A filter to restrict the returned devices by device type.</param>
        /// <param name="includeDeleted">Set to <code>true</code> to include devices which have been deleted</param>
        /// <returns>An array containing all devices.</returns>
        DeviceInfo[] GetDevices(string deviceTypeFilter = null, bool includeDeleted = false);

        /// <summary>
        ///   Adds a device.
        /// </summary>
        /// <param name="device">The definition of the device to add.</param>
        /// <returns>The added device instance.</returns>
        DeviceInfo AddDevice(NewDeviceInfo device);

        /// <summary>
        ///   Changes the UID of a device.
        /// </summary>
        /// <param name="oldDeviceUid">The old UID.</param>
        /// <param name="newDeviceUid">The new UID to be assigned to the device.</param>
        void ChangeDeviceUid(string oldDeviceUid, string newDeviceUid);

        /// <summary>
        ///   Deletes a device.
        /// </summary>
        /// <param name="device">The GUID of the device to delete</param>
        void DeleteDevice(global::System.Guid device);

        /// <summary>
        ///   Undeletes a device.
        /// </summary>
        /// <param name="device">The GUID of the device to undelete</param>
        void UndeleteDevice(global::System.Guid device);

        /// <summary>
        ///   Retrieves all hardware sets.
        /// </summary>
        /// <param name="includeDeleted">Set to <code>true</code> to include hardware sets which have been deleted</param>
        /// <returns>An array containing all hardware sets.</returns>
        HardwareSetInfo[] GetHardwareSets(bool includeDeleted = false);

        /// <summary>
        ///   Retrieves a hardware set by name
        /// </summary>
        /// <param name="name">Hardware set name</param>
        /// <returns>The matching hardware set, or <code>null</code> if it couldn't be found</returns>
        HardwareSetInfo TryGetHardwareSetByName(string name);

        /// <summary>
        ///   Adds a hardware set.
        /// </summary>
        /// <param name="hardwareSet">The definition of the hardware set to add.</param>
        /// <returns>The added hardware set.</returns>
        HardwareSetInfo AddHardwareSet(NewHardwareSetInfo hardwareSet);

        /// <summary>
        ///   Updates an existing hardware set.
        /// </summary>
        /// <param name="hardwareSet">The hardware set to modify.</param>
        /// <param name="hardwareSetInfo">The new definition of the hardware set.</param>
        void UpdateHardwareSet(global::System.Guid hardwareSet, UpdateHardwareSetInfo hardwareSetInfo);

        /// <summary>
        ///   Deletes a hardware set.
        /// </summary>
        /// <param name="hardwareSet">The GUID of the hardware set to delete</param>
        void DeleteHardwareSet(global::System.Guid hardwareSet);

        /// <summary>
        ///   Undeletes a hardware set.
        /// </summary>
        /// <param name="hardwareSet">The GUID of the hardware set to undelete</param>
        void UndeleteHardwareSet(global::System.Guid hardwareSet);

        /// <summary>
        ///   Retrieves all hardware components.
        /// </summary>
        /// <param name="includeDeleted">Set to <code>true</code> to include hardware components which have been deleted</param>
        /// <returns>An array containing all hardware components.</returns>
        HardwareComponentInfo[] GetHardwareComponents(bool includeDeleted = false);

        /// <summary>
        ///   Retrieves hardware components by serial number
        /// </summary>
        /// <param name="serialNumber">Serial number to search for</param>
        /// <returns>The matching hardware components</returns>
        HardwareComponentInfo[] GetHardwareComponentsBySerialNumber(string serialNumber);

        /// <summary>
        ///   Retrieves a hardware component by name
        /// </summary>
        /// <param name="name">Hardware component name</param>
        /// <returns>The matching hardware component, or <code>null</code> if it couldn't be found</returns>
        HardwareComponentInfo TryGetHardwareComponentByName(string name);

        /// <summary>
        ///   Adds a hardware component.
        /// </summary>
        /// <param name="hardwareComponent">The definition of the hardware component to add.</param>
        /// <returns>The added hardware component.</returns>
        HardwareComponentInfo AddHardwareComponent(NewHardwareComponentInfo hardwareComponent);

        /// <summary>
        ///   Updates an existing hardware component.
        /// </summary>
        /// <param name="hardwareComponent">The hardware component to modify.</param>
        /// <param name="hardwareComponentInfo">The new definition of the hardware component.</param>
        void UpdateHardwareComponent(global::System.Guid hardwareComponent, UpdateHardwareComponentInfo hardwareComponentInfo);

        /// <summary>
        ///   Deletes a hardware component.
        /// </summary>
        /// <param name="hardwareComponent">The GUID of the hardware component to delete</param>
        void DeleteHardwareComponent(global::System.Guid hardwareComponent);

        /// <summary>
        ///   Undeletes a hardware component.
        /// </summary>
        /// <param name="hardwareComponent">The GUID of the hardware component to undelete</param>
        void UndeleteHardwareComponent(global::System.Guid hardwareComponent);

        /// <summary>
        ///   Retrieves all quality checks.
        /// </summary>
        /// <param name="includeDeleted">Set to <code>true</code> to include quality checks which have been deleted</param>
        /// <returns>An array containing all quality checks.</returns>
        QualityCheckInfo[] GetQualityChecks(bool includeDeleted = false);

        /// <summary>
        ///   Retrieves an instance of a quality check.
        /// </summary>
        /// <param name="guid">The GUID of the instance of the quality check.</param>
        /// <returns>The requested instance of the quality check, or <code>null</code> if the quality check could not be found.</returns>
        QualityCheckInfo TryGetQualityCheckByGuid(global::System.Guid guid);

        /// <summary>
        ///   Retrieves all acceptance quality checks.
        /// </summary>
        /// <param name="includeDeleted">Set to <code>true</code> to include acceptance quality checks which have been deleted</param>
        /// <returns>An array containing all acceptance quality checks</returns>
        AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecks(bool includeDeleted = false);

        /// <summary>
        ///   Retrieves an instance of an acceptance quality check.
        /// </summary>
        /// <param name="guid">The GUID of the instance of the quality check.</param>
        /// <returns>The requested instance of the acceptance quality check, or <code>null</code> if the acceptance quality check could not be found.</returns>
        AcceptanceQualityCheckInfo TryGetAcceptanceQualityCheckByGuid(global::System.Guid guid);

        /// <summary>
        ///   Retrieves all constancy quality checks.
        /// </summary>
        /// <param name="includeDeleted">Set to <code>true</code> to include constancy quality checks which have been deleted</param>
        /// <returns>An array containing all constancy quality checks.</returns>
        ConstancyQualityCheckInfo[] GetConstancyQualityChecks(bool includeDeleted = false);

        /// <summary>
        ///   Retrieves an instance of a constancy quality check.
        /// </summary>
        /// <param name="guid">The GUID of the instance of the quality check.</param>
        /// <returns>The requested instance of the constancy quality check, or <code>null</code> if the constancy quality check could not be found.</returns>
        ConstancyQualityCheckInfo TryGetConstancyQualityCheckByGuid(global::System.Guid guid);

        /// <summary>
        ///   Retrieves all acceptance quality checks for a specific device.
        /// </summary>
        /// <param name="device">GUID of the device</param>
        /// <param name="includeDeleted">Set to <code>true</code> to include acceptance quality checks which have been deleted</param>
        /// <returns>An array containing all acceptance quality checks</returns>
        AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecksByDevice(global::System.Guid device, bool includeDeleted = false);

        /// <summary>
        ///   Retrieves all acceptance quality checks for a specific hardware set.
        /// </summary>
        /// <param name="hwSet">GUID of the hardware set</param>
        /// <param name="includeDeleted">Set to <code>true</code> to include acceptance quality checks which have been deleted</param>
        /// <returns>An array containing all acceptance quality checks</returns>
        AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecksByHardwareSet(global::System.Guid hwSet, bool includeDeleted = false);

        /// <summary>
        ///   Adds an acceptance quality check.
        /// </summary>
        /// <param name="acceptanceQualityCheck">The definition of the acceptance quality check to add.</param>
        /// <returns>The added acceptance quality check.</returns>
        AcceptanceQualityCheckInfo AddAcceptanceQualityCheck(NewAcceptanceQualityCheckInfo acceptanceQualityCheck);

        /// <summary>
        ///   Adds a constancy quality check.
        /// </summary>
        /// <param name="constancyQualityCheck">The definition of the constancy quality check to add.</param>
        /// <returns>The added constancy quality check.</returns>
        ConstancyQualityCheckInfo AddConstancyQualityCheck(NewConstancyQualityCheckInfo constancyQualityCheck);

        /// <summary>
        ///   Deletes a quality check.
        /// </summary>
        /// <param name="qualityCheck">The GUID of the quality check to delete</param>
        void DeleteQualityCheck(global::System.Guid qualityCheck);

        /// <summary>
        ///   Undeletes a quality check.
        /// </summary>
        /// <param name="qualityCheck">The GUID of the quality check to undelete</param>
        void UndeleteQualityCheck(global::System.Guid qualityCheck);

        /// <summary>
        ///   Associates a Hardware Set with a Hardware Component
        /// </summary>
        /// <param name="hardwareSet">Hardware set to be associated</param>
        /// <param name="hardwareComponent">Hardware component to be associated</param>
        void AssociateHardwareSetToComponent(global::System.Guid hardwareSet, global::System.Guid hardwareComponent);

        /// <summary>
        ///   Removes an existing association between a Hardware Set with a Hardware Component
        /// </summary>
        /// <param name="hardwareSet">Hardware set of type where instance it exist</param>
        /// <param name="hardwareComponent">Hardware component of type where instance it exist.</param>
        void RemoveHardwareSetToComponentAssociation(global::System.Guid hardwareSet, global::System.Guid hardwareComponent);

        /// <summary>
        ///   Associates media to a quality check.
        /// </summary>
        /// <param name="rootMedia">The GUID of the root media to be associated.</param>
        /// <param name="qualityCheck">The GUID of the quality check the media will be associated to.</param>
        void AssociateMediaToQualityCheck(global::System.Guid rootMedia, global::System.Guid qualityCheck);
    }

    /// <summary>Provides access to the top level objects managed by the Acceptance Testing Service (ATS).</summary>
    public interface IDeviceServiceInternal: global::VelnoLin.Api.DeviceService.V2.Types.IDeviceService
    {
        /// <summary>
        ///   Returns <code>true</code> if the specified device exists.
        /// </summary>
        bool DeviceExists(global::System.Guid deviceGuid, bool includeDeleted = false);

        /// <summary>
        ///   Returns <code>true</code> if the specified quality check exists.
        /// </summary>
        bool QualityCheckExists(global::System.Guid qualityCheckGuid, bool includeDeleted = false);
    }
}
