/*
 * COM class-object registration flags; SingleUse is zero, meaning no flag is set.
 */
using System;

namespace SIDEXISNG
{
    [Flags]
    internal enum REGCLS : uint
    {
        SingleUse = 0,
        MultipleUse = 1,
        MultiSeparate = 2,
        Suspended = 4,
        Surrogate = 8,
    }
}
