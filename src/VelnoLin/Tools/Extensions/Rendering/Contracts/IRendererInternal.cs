/*
 * A renderer with a settable Context of type TContext.
 */
namespace VelnoLin.Tools.Extensions.Rendering.Contracts
{
    using System;

    public interface IRendererInternal<TContext> : IRenderer, IDisposable
    {
        TContext Context { get; set; }
    }
}
