namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    using System.Windows;
    using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;

    /// <inheritdoc />
    public class OffscreenRenderingData : IOffscreenRenderingData
    {
        /// <summary>
        /// Values are fixed at construction, because every setter is private, so an instance
        /// describes a single offscreen render.
        /// </summary>
        private double canvasResolution;
        private Vector panning;
        private double zoom;

        /// <summary>
        /// Initializes a new instance of the <see cref="OffscreenRenderingData"/> class.
        /// </summary>
        /// <param name="canvasResolution">The canvas resolution to use.</param>
        /// <param name="panning">The panning to use.</param>
        /// <param name="zoom">The zoom to use.</param>
        public OffscreenRenderingData(double canvasResolution, Vector panning, double zoom)
        {
            this.CanvasResolution = canvasResolution;
            this.Panning = panning;
            this.Zoom = zoom;
        }

        /// <inheritdoc />
        public double CanvasResolution
        {
            get { return this.canvasResolution; }
            private set { this.canvasResolution = value; }
        }

        /// <inheritdoc />
        public Vector Panning
        {
            get { return this.panning; }
            private set { this.panning = value; }
        }

        /// <inheritdoc />
        public double Zoom
        {
            get { return this.zoom; }
            private set { this.zoom = value; }
        }
    }
}
