/*
 * Defines serializable, long-backed codes for the software-update functions and for the update
 * mode.
 */
using System;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable()]
    public enum SWUPDATE_FUNCTION : long
    {
        InvalidFunction = 0, // unknown function

        /// <summary>
        /// Real functions are numbered 1 to 10, which leaves zero for an unknown function.
        /// </summary>
        SWUpdateStart = 1,
        SWUpdateMode = 2,
        DoSwUpdate = 3,
        GetSWUpdateState = 4,
        SWUpdateCancel = 5,
        GetSWUpdateProtocol = 6,
        SWUpdateSelSWVersion = 7,
        GetSWUpdateSWVersionDetails = 8,
        GetSWUpdateDeviceVersions = 9,
        SWUpdateDeviceUpdate = 10
    }

    [Serializable()]
    public enum SWUPDATE_MODE : long
    {
        /// <summary>
        /// Auto is zero and so is the default mode.
        /// </summary>
        Auto = 0,
        Version = 1,
        Expert = 2
    }
}
