/*
 * Adapts the single-dataset SceneCap base to datasets made of two reference objects. Each pair is
 * packed into a Tuple that the base stores, and unpacked again when a scene model is created.
 * SceneModel keeps the scene named by its configuration.
 */
using System;

namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneCap<TScene, TSceneCapData1, TSceneCapData2, TSceneModel> : SceneCap<TScene, Tuple<TSceneCapData1, TSceneCapData2>, TSceneModel>
        where TScene : Scene
        where TSceneCapData1 : class
        where TSceneCapData2 : class
        where TSceneModel : SceneModel<TScene>
    {
        protected abstract TSceneModel OnCreateSceneModel(TScene scene, TSceneCapData1 data1, TSceneCapData2 data2);

        public void AddData(TSceneCapData1 data1, TSceneCapData2 data2)
        {
            Tuple<TSceneCapData1, TSceneCapData2> data = new Tuple<TSceneCapData1, TSceneCapData2>(data1, data2);

            AddData(data);
        }

        /// <summary>
        /// Matches by reference identity of both items rather than by Tuple equality, so a pair of
        /// equal but distinct objects is not removed. Only the first matching entry is removed and
        /// the loop stops there; an unmatched pair changes nothing.
        /// </summary>
        public void RemoveData(TSceneCapData1 data1, TSceneCapData2 data2)
        {
            //Remove the datasets (in the parent class) where the argument datasets are referenced...
            foreach (Tuple<TSceneCapData1, TSceneCapData2> d in m_Data)
            {
                if (object.ReferenceEquals(d.Item1, data1) && object.ReferenceEquals(d.Item2, data2))
                {
                    RemoveData(d);
                    break;
                }
            }
        }

        /// <summary>
        /// Sealed so subclasses implement only the two-argument overload; the stored tuple is split
        /// into its items here.
        /// </summary>
        protected sealed override TSceneModel OnCreateSceneModel(TScene scene, Tuple<TSceneCapData1, TSceneCapData2> dataset)
        {
            return OnCreateSceneModel(scene, dataset.Item1, dataset.Item2);
        }

        private void AddData(Tuple<TSceneCapData1, TSceneCapData2> data)
        {
            base.AddData(data);
        }

        private void RemoveData(Tuple<TSceneCapData1, TSceneCapData2> data)
        {
            base.RemoveData(data);
        }
    }

    public abstract class SceneModel<TScene> : SceneModelBase
        where TScene : Scene
    {
        public TScene Scene { get; private set; }

        protected SceneModel(SceneModelConfig<TScene> config)
            : base(config)
        {
            this.Scene = config.Scene;
        }
    }
}
