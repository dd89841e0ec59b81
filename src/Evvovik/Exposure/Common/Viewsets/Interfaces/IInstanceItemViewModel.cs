using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelnoLin.Business.Model.Contracts;

namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// ViewModel of a viewset item in an <see cref="IInstanceViewModel" /> context.
    /// </summary>
    /// <seealso cref="INotifyPropertyChanged" />
    /// <seealso cref="IRenderingItemViewModel" />
    public interface IInstanceItemViewModel : IRenderingItemViewModel
    {
        /// <summary>
        /// Gets the sensor guidance image.
        /// </summary>
        /// <value>The sensor guidance image.</value>
        ImageSource SensorGuidance { get; }

        /// <summary>
        /// Gets the maximum size that can be used to show the image.
        /// </summary>
        /// <value>The maximum size.</value>
        Size MaximumSize { get; }

        /// <summary>
        /// Gets or sets a value indicating whether odontogram is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is odontogram enabled; otherwise, <c>false</c>.</value>
        bool IsOdontogramEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether restoration is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is restoration enabled; otherwise, <c>false</c>.</value>
        bool IsRestorationEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether anatomical region should be shown as label.
        /// </summary>
        /// <value><c>true</c> if anatomical region should be shown as label; otherwise, <c>false</c>.</value>
        bool ShowLabels { get; set; }

        /// <summary>
        /// Gets the context menu.
        /// </summary>
        /// <value>The context menu.</value>
        ContextMenu ContextMenu { get; }

        /// <summary>
        /// Gets or sets the parent viewset instance.
        /// </summary>
        /// <value>The parent.</value>
        IInstanceViewModel Parent { get; set; }

        /// <summary>
        /// Gets or sets the image GUID.
        /// </summary>
        /// <value>The image GUID.</value>
        Guid ImageGuid { get; set; }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        ImageSource Image { get; set; }

        /// <summary>
        /// Defines context menu for this instance.
        /// </summary>
        /// <param name="contextMenu">The context menu.</param>
        /// <param name="overwrite">if set to <c>true</c> the existing context menu is overwritten; otherwise new elements are appended.</param>
        void DefineContextMenu(ContextMenu contextMenu, bool overwrite);
        
        /// <summary>
        /// Generates to context menu for this instance.
        /// </summary>
        /// <param name="source">The source. This is set to <see cref="IInstanceViewModel"/></param>
        /// <param name="recreate">if set to <c>true</c> the context menu is recreated.</param>
        void GenerateContextMenu(object source, bool recreate);

        /// <summary>
        /// Restores the deleted state of this instance.
        /// </summary>
        void Restore();
    }
}
