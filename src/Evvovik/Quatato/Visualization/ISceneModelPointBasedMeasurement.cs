using Evvovik.Quatato.Domain.Measurement;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Scene model that displays a measurement defined by control points.
    /// </summary>
    public interface ISceneModelPointBasedMeasurement : ISceneModelInteractive
    {
        /// <summary>
        /// The measurement whose points this model displays.
        /// </summary>
        PointBasedMeasurement Measurement { get; }

        /// <summary>
        /// Liefert/legt den Stift für Linien fest.
        /// </summary>
        Pen LinePen { get; set; }

        /// <summary>
        /// Liefert/legt den Stift für ausgewählte Linien fest.
        /// </summary>
        Pen SelectionLinePen { get; set; }

        /// <summary>
        /// So sichtbar, wie die Szene.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        /// Das <see cref="Scene"/>-Objekt wird verwaltet.
        /// </summary>
        Scene Scene { get; }

        /// <summary>
        /// Setzt den Zustand auf 'In Interaktion'.
        /// </summary>
        void StartInteraction();

        /// <summary>
        /// Setzt den Zustand auf 'Abgeschlossen'.
        /// </summary>
        void Finish();

        /// <summary>
        /// Activates the model; Deactivate reverses this.
        /// </summary>
        void Activate();
        void Deactivate();
        /// <summary>
        /// Releases the resources of the model; it is declared here even though the interface does
        /// not derive from IDisposable.
        /// </summary>
        void Dispose();
    }
}
