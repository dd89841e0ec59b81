using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// Hosts the toolbox view of a plug-in's workspace as Content, under the title of its toolbox configuration.
    /// The view model is stored as the DataContext.
    /// </summary>
    internal class WrappingToolboxView : ContentControl, IView<WrappingToolboxViewModel>
    {
        public WrappingToolboxViewModel ViewModel
        {
            get => DataContext as WrappingToolboxViewModel;
            set => DataContext = value;
        }

        public string Title { get; private set; }

        public void SetTitle(string title)
        {
            Title = title;
        }
    }
}
