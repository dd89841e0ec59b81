using System;
using System.ComponentModel;
using VelnoLin.Presentation.Common.Contracts;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Provides the basics for visualizing a widget.
    /// </summary>
    public interface IWidgetViewModel : IReadOnlyViewModel<IWidgetModel>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsEnabled { get; }


        /// <summary>
        /// Gets the category. 
        /// E.g "ProductSegmentation", "CuttingCurve", "Measurement", "Workplace"
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        WidgetCategoryViewModel Category { get; }

        /// <summary>
        /// Gets the size of the presentation.
        /// </summary>
        /// <value>
        /// The size of the presentation.
        /// </value>
        WidgetPresentationSize PresentationSize { get; }

        /// <summary>
        /// Used for sorting within category. If there is a manual defined order.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        string Id { get; }

        /// <summary>
        /// Holds the group name of the Widget.
        /// </summary>
        string Group { get; }

        /// <summary>
        /// Whenever this flag is set and this Widget is disabled,
        /// this Widget will stand out anyway to distinguishing from the other disabled ones.
        /// </summary>
        bool HighLightWhenDisabled { get; }
    }
}
