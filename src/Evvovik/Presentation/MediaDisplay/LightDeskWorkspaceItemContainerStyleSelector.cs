using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay
{
    /// <summary>
    /// Provides <see cref="Style"/> to the items in an <see cref="LightDeskWorkspace"/>.
    /// Per default, media frames ( <see cref="VelnoLin.Presentation.Controls.IViewsetPresenter"/>) receive 
    /// the <see cref="LightDeskItemStyle"/> whereas <see cref="VelnoLin.Business.MediaManagement.Contracts.Viewset.IPlaceholder"/>s
    /// receive the <see cref="PlaceholderStyle"/>.
    /// </summary>
    public class LightDeskWorkspaceItemContainerStyleSelector : StyleSelector
    {
        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Style"/> that
        /// gets attached to <see cref="PlaceholderViewModel"/>s in the 
        /// host <see cref="LightDeskWorkspace"/>.
        /// </summary>
        public System.Windows.Style PlaceholderStyle { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Style"/> that
        /// gets attached to <see cref="VelnoLin.Presentation.Controls.IViewsetPresenter"/>s in the 
        /// host <see cref="LightDeskWorkspace"/>.
        /// </summary>
        public System.Windows.Style LightDeskItemStyle { get; set; }

        /// <summary>
        /// Only PlaceholderViewModel items get PlaceholderStyle. Every other item, null included,
        /// gets LightDeskItemStyle. An unset style returns null, so WPF applies no selected style.
        /// </summary>
        public override System.Windows.Style SelectStyle(object item, System.Windows.DependencyObject container)
        {
            if (item is PlaceholderViewModel)
                return PlaceholderStyle;
            return LightDeskItemStyle;
        }
    }
}
