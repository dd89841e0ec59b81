/*
 * Declares two scene contracts: ISceneType exposes a typed scene and is covariant in it, while
 * ISceneCap adds and removes scenes and is contravariant in the scene type.
 */
using System.Windows.Media.Media3D;
using System.Windows;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// interface ISceneType
    /// </summary>
    public interface ISceneType<out TScene>
        where TScene : Scene
    {
        TScene MyScene { get; }
    }

    /// <summary>
    /// interface ISceneCap
    /// </summary>
    public interface ISceneCap<in TScene>
    {
        void AddScene(TScene scene);
        void RemoveScene(TScene scene);
    }
}
