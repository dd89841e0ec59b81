using System;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Types;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// An empty place of a viewset on the light desk: its position in the viewset's order, its size and place in
    /// the workspace, each kept within its range. It is saved with the session.
    /// </summary>
    public interface IPlaceholderModel : ISessionPersistenceAware, INotifyPropertyChanged
    {
        /// <summary>
        /// The Guid of the scan whose viewset holds the placeholder.
        /// </summary>
        Guid ViewsetHostModelGuid { get; }

        int OrderPosition { get; set; }

        double Width { get; set; }

        RangeWithDefault<double> WidthRange { get; }

        double Height { get; set; }

        RangeWithDefault<double> HeightRange { get; }

        double X { get; set; }

        RangeWithDefault<double> XRange { get; }

        double Y { get; set; }

        RangeWithDefault<double> YRange { get; }
    }
}
