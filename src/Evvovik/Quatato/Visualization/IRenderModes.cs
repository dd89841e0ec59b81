namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Interface: renderbare Modelle, die den Rendermode berücksichtigen.
    /// </summary>
    public interface IRenderModes
    {
        /// <summary>
        /// The render mode the model applies when it is drawn.
        /// </summary>
        RenderModes3D RenderModes { get; set; }
    }
}
