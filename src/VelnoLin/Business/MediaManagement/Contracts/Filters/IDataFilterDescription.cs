using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// The data filter behind a filtered raster image source: its display name and its current serialized
    /// parameters, which the source takes over through UpdateDataFilterParameters when they differ.
    /// </summary>
    public interface IDataFilterDescription
    {
        Func<string> Name { get; }

        string FilterParameters { get; }
    }
}
