using System;
using System.Linq;
using System.Windows;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Presentation.Common.Rendering
{
    /// <summary>
    /// A mixin that refers to a View associated with its host
    /// </summary>
    public class AssociatedView
    {
        /// <summary>
        /// Weak, so the view can be collected; View then returns null.
        /// </summary>
        private readonly WeakReference _view;

        public AssociatedView(FrameworkElement view)
        {
            _view = new WeakReference(view);
        }

        /// <summary>
        /// Gets the view associated with this mixin
        /// </summary>
        public FrameworkElement View => _view.Target as FrameworkElement;
    }

    /// <summary>
    /// A renderer factory that will create an associated view renderer from a mixin
    /// </summary>
    /// <seealso cref="VelnoLin.Tools.Extensions.Rendering.Contracts.IRendererFactory" />
    public class AssociatedViewRendererFactory : IRendererFactory
    {
        private readonly Func<FrameworkElementRenderer> _ctorFunc;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssociatedViewRendererFactory"/> class.
        /// </summary>
        /// <param name="constructorFunction">The constructor function for creating a new instance of a <see cref="FrameworkElementRenderer"/></param>
        public AssociatedViewRendererFactory(Func<FrameworkElementRenderer> constructorFunction)
        {
            _ctorFunc = constructorFunction;
        }

        /// <summary>
        /// Gets the type of the renderer that will be created.
        /// </summary>
        /// <param name="context">The context of the renderer. E.g. the URI of a template</param>
        /// <returns>System.Type</returns>
        public Type GetRendererType(object context)
        {
            // Same type for every context.
            return typeof(FrameworkElementRenderer);
        }

        /// <summary>
        /// Determines whether this instance [can handle] the specified context.
        /// </summary>
        /// <param name="context">The context. E.g. the URI of a template</param>
        /// <returns><c>true</c> if this instance [can handle] the specified context; otherwise, <c>false</c>.</returns>
        public bool CanHandle(object context)
        {
            var host = context as IMixinHost;
            // A host supplies its own mixin; any other object goes through UnsafeMixin.
            var mixin = host != null ? host.Mixin() : context.UnsafeMixin();
            var view = mixin.Get<AssociatedView>();

            // False when no AssociatedView is attached or its view has been collected.
            return view?.View != null;
        }

        /// <summary>
        /// Creates the renderer.
        /// </summary>
        /// <param name="context">The context. E.g. the mixin.</param>
        /// <returns>IRenderer.</returns>
        public IRenderer CreateRenderer(object context)
        {
            var host = context as IMixinHost;
            var mixin = host != null ? host.Mixin() : context.UnsafeMixin();
            // Expects CanHandle to have returned true: a missing AssociatedView throws here, and a
            // view collected since then leaves Context null.
            var view = mixin.Get<AssociatedView>().View;

            // A new renderer per call, built by the supplied function.
            var renderer = _ctorFunc();
            renderer.Context = view;

            return renderer;
        }
    }
}
