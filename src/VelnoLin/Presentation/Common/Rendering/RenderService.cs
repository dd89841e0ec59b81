/*
 * Keeps a registry of renderer factories and resolves a renderer for an object. Factories sit on a
 * stack, so lookups scan the most recently registered first. The first factory that both handles
 * the item and reports a renderer type assignable to the request wins. Render resolves a renderer,
 * renders once at the desired size, and disposes it.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Rendering.Contracts;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace VelnoLin.Presentation.Common.Rendering
{
    public sealed class RenderService : IRenderService, IRenderServiceRegistrar
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Stack enumeration runs newest to oldest, giving later registrations priority for the
        /// same item.
        /// </summary>
        private readonly Stack<IRendererFactory> _rendererFactories;

        public RenderService(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
            _rendererFactories = new Stack<IRendererFactory>();
        }
                
        public void RegisterRendererFactory(IRendererFactory factory)
        {
            _rendererFactories.Push(factory);
        }

        public bool CanRender(object item)
        {
            // Only asks CanHandle, so it can be true while TryGetRenderer<T> returns null for a T
            // no matching factory's renderer fits.
            return _rendererFactories.Any(factory => factory.CanHandle(item));
        }

        public IRenderer TryGetRenderer(object item)
        {
            return TryGetRenderer<IRenderer>(item);
        } 
        
        public T TryGetRenderer<T>(object item) where T : class, IRenderer
        {
            foreach (var rendererFactory in _rendererFactories)
            {
                if (rendererFactory.CanHandle(item))
                {
                    var rendererType = rendererFactory.GetRendererType(item);
                    // A factory that handles the item but reports an unrelated renderer type is
                    // passed over; the scan continues to older factories.
                    if (typeof(T).IsAssignableFrom(rendererType))
                    {
                        return (T)rendererFactory.CreateRenderer(item);
                    }
                }
            }
            // Null when no factory matches both the item and T.
            return default(T);
        }
        
        public BitmapSource Render(object item, Size desiredSize)
        {            
            BitmapSource bitmapSource;

            using(var renderer = TryGetRenderer(item)) 
            {
                // A null using resource is not disposed, so this check still runs and reports the
                // unsupported item type before throwing.
                if (renderer is null)
                {
                    _logger.Error("Could not retrieve renderer for object type " + item.GetType());
                    throw new FenterixInvalidArgumentException();
                }

                bitmapSource = renderer.Render(desiredSize);
            }
            return bitmapSource;
        }        
    }
}
