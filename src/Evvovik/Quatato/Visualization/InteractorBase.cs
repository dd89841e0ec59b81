using System;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Base of the interactors and interactor groups of a scene: a prioritized, promotable item bound to its
    /// scene.
    /// </summary>
    public abstract class InteractorBase : PrioritizedPromotableItem, IDisposable
    {
        private readonly Scene m_BaseScene;

        protected InteractorBase(PriorityInfo priority, Scene scene)
            : base(priority)
        {
            m_BaseScene = scene;
        }

        public Scene MyScene
        {
            get { return m_BaseScene; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
