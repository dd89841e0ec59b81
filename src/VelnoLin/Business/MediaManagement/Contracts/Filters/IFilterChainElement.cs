/*
 * Wraps one view filter in a chain with a switchable active flag.
 */
using System.ComponentModel;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    public interface IFilterChainElement : INotifyPropertyChanged
    {
        IFenterixViewFilter Filter { get; }
        bool IsActive { get; set; }
    }
}
