/*
 * Describes a DS-HUB state change as a payload made of a combinable state flag set and the name of
 * the resource the hub is connected with.
 */
using System;
using System.Runtime.Serialization;

namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    /// <summary>
    /// Values combine bitwise, e.g. Connected | HubResolved gives 0x03; NotConnected is zero, so it
    /// is the value when no bit is set.
    /// </summary>
    [DataContract]
    [Flags]
    public enum DSHubState
    {
        [EnumMember] NotConnected = 0,
        [EnumMember] Connected = 0x01,
        [EnumMember] HubResolved = 0x02,
        [EnumMember] PatientAdapterAvailable = 0x04,
        [EnumMember] Failure = 0x10000
    }

    public class DSHubStateChangedEvent
    {

        public DSHubStateChangedEvent()
        {
            // The defaults mean no connection, with an empty rather than null name.
            this.State = DSHubState.NotConnected;
            this.ConnectedWith = string.Empty;
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="state">Current connect status of DS-HUB.</param>
        /// <param name="connectedWith">With which core resource is DS-HUB currently connected.</param>
        public DSHubStateChangedEvent(DSHubState state, String connectedWith)
        {
            this.State = state;
            this.ConnectedWith = connectedWith;
        }

        public DSHubState State { get; set; }

        public String ConnectedWith { get; set; }
    }
}
