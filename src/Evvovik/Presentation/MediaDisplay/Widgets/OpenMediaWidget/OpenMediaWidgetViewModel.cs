/*
 * View model for the "open media" widget: it holds the widget model and the OpenMediaViewModel
 * built for it and exposes the fixed values the shell reads.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.MediaDisplay.Resources.Properties;

namespace Evvovik.Presentation.MediaDisplay.Widgets.OpenMediaWidget
{
    public class OpenMediaWidgetViewModel : ViewModelBase, IWidgetViewModel
    {
        #region fields 

        private readonly Business.MediaDisplay.Widgets.OpenMediaWidget _widget;

        #endregion

        #region constructors

        public OpenMediaWidgetViewModel(Business.MediaDisplay.Widgets.OpenMediaWidget widget, OpenMediaViewModel openMediaViewModel)
        {
            Id = widget.Id;
            _widget = widget;
            // Enabled is fixed at construction and never changes later, unlike the object browser,
            // which checks its context on each read.
            IsEnabled = true;
            // The category is built directly with the localized "view in" name rather than through
            // a category factory.
            Category = new WidgetCategoryViewModel { DisplayName = global::Evvovik.MediaDisplay.Resources.Properties.Resources.ViewIn };
            PresentationSize = WidgetPresentationSize.Big;

            OpenMediaViewModel = openMediaViewModel;
        } 

        #endregion

        #region properties 

        public IWidgetModel Model
        {
            get { return _widget; }
        }

        public bool IsEnabled { get; private set; }

        public WidgetCategoryViewModel Category { get; private set; }

        public WidgetPresentationSize PresentationSize { get; private set; }

        public string Id { get; private set; }

        /// <summary>
        /// Group and HighLightWhenDisabled are never assigned, so they stay null and false.
        /// </summary>
        public string Group { get; private set; }

        public bool HighLightWhenDisabled { get; private set; }

        /// <summary>
        /// Set once by the constructor, from the chain built in OpenMediaWidgetViewFactory.
        /// </summary>
        public OpenMediaViewModel OpenMediaViewModel { get; private set; }

        #endregion
    

    }
}
