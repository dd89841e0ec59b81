using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.SiteManagement.Contracts;
using System.Collections.ObjectModel;

namespace Evvovik.Presentation.SiteManagement.Contracts
{
    /// <summary>
    /// ViewModelContract für das Site Settings Config Model welches die Konfiguration repräsentiert welche sich auf das gesamte Projekt bezieht.
    /// </summary>
    public interface ISiteSettingsConfigViewModel : IViewModel<ISiteSettingsConfigModel>
    {
        /// <summary>
        /// Row0 to Row3 hold the chosen header parts for the four header rows, in that order.
        /// </summary>
        ObservableCollection<HeaderInfoComponent> Row0 { get; set; }
        ObservableCollection<HeaderInfoComponent> Row1 { get; set; }
        ObservableCollection<HeaderInfoComponent> Row2 { get; set; }
        ObservableCollection<HeaderInfoComponent> Row3 { get; set; }
        /// <summary>
        /// Has only a getter, so views can change the list of base parts but never replace it.
        /// </summary>
        ObservableCollection<HeaderInfoComponent> HeaderBaseComponents { get; }
    }
}
