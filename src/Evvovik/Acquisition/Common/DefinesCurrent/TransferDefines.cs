/*
 * Three serializable enums. Both hardware enums start Unknown at 1, so zero is undefined, while
 * TestResult names zero Undefined.
 */
using System;

namespace Evvovik.Acquisition.Common.DefinesCurrent
{
    [Serializable()]
    public enum HARDWARE_SET_TYPE { Unknown = 1, PAN, CEPH, THREEDEE };

    [Serializable()]
    public enum HARDWARE_COMPONENT_TYPE { Unknown = 1, Sensor, Diaphragm, Tube, Generator, DX6 };

    [Serializable()]
    public enum TestResult
    {
        Undefined = 0,
        Failed = 1,
        Passed = 2
    }
}
