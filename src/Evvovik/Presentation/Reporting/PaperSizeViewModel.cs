/*
 * Wraps a PaperSize for display, exposing it unchanged as Model and its Name as DisplayName.
 * DisplayName reads through to the model on each access, so it throws if the model is null.
 */
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting
{
    /// <summary>
    /// Repräsentiert das Papierformatmodell des POCO-ViewObjektes.
    /// </summary>
    internal sealed class PaperSizeViewModel : NotifyPropertyChangedBase, IPaperSizeViewModel
    {
        public PaperSizeViewModel(PaperSize paperSize)
        {
            Model = paperSize;
        }

        /// <inheritdoc />
        public string DisplayName => Model.Name;

        /// <inheritdoc />
        public PaperSize Model { get; }
    }
}
