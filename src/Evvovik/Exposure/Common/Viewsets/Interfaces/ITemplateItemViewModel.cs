using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// ViewModel of a viewset item in a <see cref="ITemplateViewModel" /> context.
    /// </summary>
    /// <seealso cref="INotifyPropertyChanged" />
    /// <seealso cref="IInstanceItemViewModel" />
    public interface ITemplateItemViewModel: IInstanceItemViewModel
    {
        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        new ITemplateViewModel Parent { get; set; }

        /// <summary>
        /// Gets or sets the name of the logical.
        /// </summary>
        /// <value>The name of the logical.</value>
        string MediaDescriptorLogicalName { get; set; }

        /// <summary>
        /// Gets or sets the sensor orientation.
        /// </summary>
        /// <value>The sensor orientation.</value>
        SensorOrientation SensorOrientation { get; set; }

        /// <summary>
        /// Gets or sets the frame.
        /// </summary>
        /// <value>The frame.</value>
        Rect Frame { get; set; }

        /// <summary>
        /// Gets or sets the order position.
        /// </summary>
        /// <value>The order position.</value>
        int OrderPosition { get; set; }
        
        /// <summary>
        /// Gets the sensor guidance.
        /// </summary>
        /// <value>The sensor guidance.</value>
        new ImageSource SensorGuidance { get; set; }

        /// <summary>
        /// Gets or sets the maximum size a viewset item can have.
        /// </summary>
        /// <value>The maximum size.</value>
        new Size MaximumSize { get; set; }
    }
}
