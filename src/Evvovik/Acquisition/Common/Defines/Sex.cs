/*
 * Serializable sex code in which UNKNOWN is zero and so is the default.
 */
using System;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable()]
    public enum Sex
    {
        UNKNOWN = 0,
        MALE    = 1,
        FEMALE  = 2,
    }
}
