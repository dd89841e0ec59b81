/*
 * Exposes an id, two descriptions and a progress value, all get-only, for reading one progress
 * entry.
 */
using System;

namespace VelnoLin.Tools.Extensions.Progress.Contracts
{
    public interface IProgressToken
    {
        string Description { get; }

        string LongDescription { get; }

        float ProgressValue { get; }

        Guid Id { get; }
    }
}
