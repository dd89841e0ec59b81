/*
 * Abstract base that keeps the scenes attached to a cap and leaves Activate and Deactivate to
 * subclasses, along with the m_bActive flag. SceneCapDataEmpty is a type with no members.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneCapBase<TScene> : ISceneCap<TScene>
    {
        protected bool m_bActive;

        protected List<TScene> m_Scenes = new List<TScene>();

        protected SceneCapBase()
        {
        }

        #region ISceneCap<TScene> Members

        public abstract void Activate();
        public abstract void Deactivate();

        /// <summary>
        /// A null scene throws ArgumentNullException, and a scene already in the list throws
        /// InvalidOperationException, so each scene appears at most once.
        /// </summary>
        public virtual void AddScene(TScene scene)
        {
            if (scene == null) throw new ArgumentNullException("scene");
            if (m_Scenes.Contains(scene))
                throw new InvalidOperationException("scene is already contained in SceneCap");

            m_Scenes.Add(scene);
        }

        public virtual void RemoveScene(TScene scene)
        {
            if (scene == null) throw new ArgumentNullException("scene");
            // Removing a scene that was never added does nothing.
            m_Scenes.Remove(scene);
        }

        #endregion ISceneCap<TScene> Members
    }

    public class SceneCapDataEmpty
    {
        public SceneCapDataEmpty()
        {
        }
    }
}
