using System;

namespace Evvovik.Api.Planning.V3.Configuration
{
    /// <summary>
    ///     A class that contains information about the memory needs of a given workspace instance.
    /// </summary>
    public sealed class MemCostInfo
    {
        /// <summary>
        ///     Constructor of the MemCostInfo class.
        /// </summary>
        public MemCostInfo(UInt64 loadPeakCostInByte, UInt64 permanentCostInByte)
        {
            // Unsigned values, so negative costs cannot be given; zero is allowed and nothing is
            // validated.
            LoadPeakCostInByte = loadPeakCostInByte;
            PermanentCostInByte = permanentCostInByte;
        }

        /// <summary>
        ///     The memory buffer needed while loading the workspace.
        /// </summary>
        internal UInt64 LoadPeakCostInByte { get; private set; }

        /// <summary>
        ///     The memory buffer needed to have the workspace loaded in the memory.
        /// </summary>
        internal UInt64 PermanentCostInByte { get; private set; }
    }
}
