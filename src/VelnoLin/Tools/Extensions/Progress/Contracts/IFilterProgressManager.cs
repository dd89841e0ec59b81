/*
 * Declares progress reporting sized by a frame count, with settable descriptions and a
 * notification for each applied filter.
 */
using System;

namespace VelnoLin.Tools.Extensions.Progress.Contracts
{
    public interface IFilterProgressManager
    {
        string Description { get; set; }

        string LongDescription { get; set; }

        void Initialize(int numberOfFrames);

        void OnFilterApplied();
    }
}
