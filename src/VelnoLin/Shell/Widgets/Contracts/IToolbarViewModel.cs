using System.Collections.ObjectModel;
using VelnoLin.Presentation.Common.Contracts;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// View model of a toolbar: the widgets of its model as toolbar items, one per category.
    /// </summary>
    public interface IToolbarViewModel : IViewModel<IToolbarModel>
    {
        /// <summary>
        /// Items in the order the arbiter gave them.
        /// </summary>
        ObservableCollection<IWidgetToolbarItemViewModel> ToolbarItems { get; }
    }
}
