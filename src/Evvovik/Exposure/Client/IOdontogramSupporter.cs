using System.Collections.ObjectModel;
using VelnoLin.Business.Model.Contracts;

namespace Evvovik.Exposure.Client
{
    /// <summary>
    /// An item whose tooth and jaw regions are chosen on the odontogram.
    /// </summary>
    public interface IOdontogramSupporter
    {
        ObservableCollection<IAnatomicRegion> AnatomicRegions { get; }

        bool IsOdontogramEnabled { get; }
    }
}
