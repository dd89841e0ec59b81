using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// ViewModel of a viewset template.
    /// </summary>
    public interface ITemplateViewModel: IInstanceViewModel
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }
        
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ITemplateViewModel" /> is system template.
        /// </summary>
        /// <value><c>true</c> if this viewset is system provided template; otherwise, <c>false</c>.</value>
        bool IsSystemTemplate { get; }

        /// <summary>
        /// Gets or sets a value indicating whether to show quadrants.
        /// </summary>
        /// <value><c>true</c> if showing quadrants; otherwise, <c>false</c>.</value>
        bool ShowQuadrants { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show a grid.
        /// </summary>
        /// <value><c>true</c> grid is shown; otherwise, <c>false</c>.</value>
        bool ShowGrid { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether to enable crosshairs.
        /// </summary>
        /// <value><c>true</c> if crosshairs are enables; otherwise, <c>false</c>.</value>
        bool EnableCrosshairs { get; set; }

        /// <summary>
        /// Gets or sets a value indicating snapping to the circular area is enabled.
        /// </summary>
        /// <value><c>true</c> if snapping enabled; otherwise, <c>false</c>.</value>
        bool Snapping { get; set; }

        /// <summary>
        /// Gets the intersection of the crosshairs.
        /// </summary>
        /// <value>The crosshairs intersection.</value>
        Point CrosshairsIntersection { get; }
        
        /// <summary>
        /// Gets or sets the creation time stamp.
        /// </summary>
        /// <value>The creation time stamp.</value>
        new System.DateTime CreationTimeStamp { get; set; }
        
        /// <summary>
        /// Gets the viewset items.
        /// </summary>
        /// <value>The viewset items.</value>
        new ObservableCollection<ITemplateItemViewModel> ViewsetItems { get; }
        
        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>The icon.</value>
        new ImageSource Icon { get; set; }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        new ITemplateItemViewModel SelectedViewsetItem { get; set; }
    }
}
