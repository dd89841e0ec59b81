/*
 * Toolbar item for a widget category, holding its widget views as an observable collection and as
 * a collection view.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using VelnoLin.Presentation.Controls.Contracts;

namespace VelnoLin.Shell.Widgets.Contracts
{
    public interface IWidgetToolbarItemViewModel : IAccordionItemId
    {
        ObservableCollection<IWidgetView> ToolbarItems { get; }
        ICollectionView ToolbarItemsView { get; }

        WidgetCategoryViewModel Category { get; }
    }
}
