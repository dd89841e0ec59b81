/*
 * Test outcome in which Undefined is zero and so is the default until a result is set.
 */
using System;
namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable()]
    public enum TestResult
    {
        Undefined = 0,
        Failed,
        Passed
    }
}
