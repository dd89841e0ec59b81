using System.ComponentModel;
using VelnoLin.Tools.ParameterTypeSystem;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// Base filter; identity comes from the factory, not from the filter.
    /// </summary>
    public interface IFenterixFilter : INotifyPropertyChanged
    {
        // NOTE: There is no more "ID"-Property: That must be given by a factory.

        /// <summary>
        /// Fallback for descriptive property acquisition for GUI binding. Meant to hold more or less static values specific for a filter.
        /// </summary>
        MetaType FilterParameters { get; }

        void Apply();
    }
}
