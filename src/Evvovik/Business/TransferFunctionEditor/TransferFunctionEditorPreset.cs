using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Evvovik.Business.TransferFunctionEditor
{
    /// <summary>
    /// <see cref="PresetControlPoint"/> is a control point of a <see cref="TransferFunctionEditorPreset"/>.
    /// </summary>
    public class PresetControlPoint
    {
        /// <summary>
        /// Gets or sets the x-axis values for the <see cref="PresetControlPoint"/>.
        /// </summary>
        public double Value { get; set; }
        /// <summary>
        ///  Gets or sets the color for the <see cref="PresetControlPoint"/>.
        /// </summary>
        public Color Color { get; set; }
        /// <summary>
        /// Gets or sets a unique key for the <see cref="PresetControlPoint"/>.
        /// </summary>
        public Guid Key { get; set; }
    }

    /// <summary>
    /// <see cref="TransferFunctionEditorPreset"/> is a representation of a transfer function editor preset.
    /// </summary>
    public class TransferFunctionEditorPreset
    {
        /// <summary>
        /// Gets or sets a title for the transfer function editor preset.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets an id for the transfer function editor preset.
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Gets or sets a list of control points.
        /// </summary>
        public List<PresetControlPoint> ControlPoints { get; set; }
    }
}
