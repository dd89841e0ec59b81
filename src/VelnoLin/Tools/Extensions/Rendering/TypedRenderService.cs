using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Tools.Extensions.Rendering
{
    /// <summary>
    /// A typed view of the shared <see cref="IRenderService"/>: it asks the shared service for a
    /// renderer of <typeparamref name="TRenderer"/> for items of <typeparamref name="TContext"/>.
    /// </summary>
    public abstract class TypedRenderService<TContext, TRenderer> : ITypedRenderService<TContext, TRenderer>
        where TRenderer : class, IRenderer
    {
        private readonly IRenderService _renderService;

        protected TypedRenderService(IRenderService renderService)
        {
            _renderService = renderService;
        }

        public bool CanRender(TContext item) => _renderService.CanRender(item);

        /// <summary>
        /// Null when no renderer of <typeparamref name="TRenderer"/> is registered for the item.
        /// </summary>
        public TRenderer TryGetRenderer(TContext item) => _renderService.TryGetRenderer<TRenderer>(item);
    }
}
