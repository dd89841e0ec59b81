using System;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A resource that a render engine creates for its device (a texture, a font): disposable, with the
    /// Dispose(bool) pattern for the engine-specific subclasses.
    /// </summary>
    public abstract class RenderEngineResource : IDisposable
    {
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
