using System;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Presentation.Scenes3D.Rendering
{
    /// <summary>
    /// A renderer factory for the contexts of one type: it handles a context of that type that the derived
    /// factory accepts (<see cref="CanHandleOverride"/>) and creates a new renderer for it each time.
    /// </summary>
    public abstract class TypeBasedRendererFactory<TContext, TRenderer> : IRendererFactory
        where TRenderer : IRendererInternal<TContext>
    {
        private readonly Func<TRenderer> _ctorFunc;

        protected TypeBasedRendererFactory(Func<TRenderer> ctorFunc)
        {
            _ctorFunc = ctorFunc;
        }

        public bool CanHandle(object context)
        {
            return context is TContext typedContext && CanHandleOverride(typedContext);
        }

        public IRenderer CreateRenderer(object context)
        {
            var renderer = _ctorFunc();
            renderer.Context = (TContext)context;
            return renderer;
        }

        public Type GetRendererType(object context)
        {
            return typeof(TRenderer);
        }

        protected virtual bool CanHandleOverride(TContext context)
        {
            return true;
        }
    }
}
