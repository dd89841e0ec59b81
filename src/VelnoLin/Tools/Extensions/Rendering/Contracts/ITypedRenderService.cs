namespace VelnoLin.Tools.Extensions.Rendering.Contracts
{
    /// <summary>
    /// Provides a typed service to handle rendering of objects.
    /// </summary>
    /// <typeparam name="TContext">The type of the context.</typeparam>
    /// <typeparam name="TRenderer">The type of the renderer.</typeparam>
    public interface ITypedRenderService<in TContext, out TRenderer> where TRenderer : class, IRenderer
    {
        /// <summary>
        /// The typed counterpart of IRenderService for a single context type.
        /// </summary>
        bool CanRender(TContext item);

        /// <summary>
        /// The result is typed as TRenderer, which means no cast is needed.
        /// </summary>
        TRenderer TryGetRenderer(TContext item);
    }
}
