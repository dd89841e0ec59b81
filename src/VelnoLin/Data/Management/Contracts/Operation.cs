/*
 * Flags enum of entity change kinds whose values are distinct bits, so they combine, e.g. Created
 * | Updated = 3.
 */
using System;

namespace VelnoLin.Data.Management.Contracts
{
        [Flags]
        public enum Operation
        {
                Undefined = 0,
                Created = 1,
                Updated = 2,
                Deleted = 4,
                Finalize = 8
        }
}
