using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Business.TransferFunctionEditor;
namespace Evvovik.Business.TransferfunctionEditor
{
    /// <summary>
    /// <see cref="TransferFunctionEditorConfiguration"/> represents the configuration for the transfer function editor.
    /// </summary>
    public class TransferFunctionEditorConfiguration : IVersionableConfiguration
    {

        /// <summary>
        /// returns an instance of <see cref="TransferFunctionEditorConfiguration"/>.
        /// </summary>
        public TransferFunctionEditorConfiguration()
        {
            // The list starts empty rather than null, so the model's count check on load reads
            // zero instead of throwing when no presets are stored.
            this.TransferFunctionEditorPresets = new List<TransferFunctionEditorPreset>();
        }
        /// <summary>
        /// Returns the presets.
        /// </summary>
        public List<TransferFunctionEditorPreset> TransferFunctionEditorPresets { get; set; }

        /// <inheritdoc />
        public string TypeIdentifier => "TransferFunctionEditorConfiguration";
    }
}
