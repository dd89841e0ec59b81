/*
 * Four scene-capability classes, each overriding OnCreateSceneModel to build one kind of scene
 * model from a scene and its model data. Every override wraps the scene in a new SceneModelConfig
 * of the matching scene type and passes the remaining arguments unchanged to the model's
 * constructor.
 */
using System;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using PointF = System.Windows.Point;


namespace Evvovik.Quatato.Visualization
{
	public class SceneCapVolume3D : SceneCap<Scene3DVolumetric, DerivedVolumesVolumeRendering, VolumeRenderingVisSettings, SceneModelVolume3D>
	{

		// Methods

        protected override SceneModelVolume3D OnCreateSceneModel(Scene3DVolumetric scene, DerivedVolumesVolumeRendering volumes, VolumeRenderingVisSettings vrSettings)
		{
			return new SceneModelVolume3D( new SceneModelConfig<Scene3DVolumetric>(scene), volumes, vrSettings);
		}

	}

    public class SceneCapTexturedMesh3D : SceneCap<Scene3DVolumetric, Mesh, SceneModelTexturedSurfaceScan3D>
    {


        // Methods

        protected override SceneModelTexturedSurfaceScan3D OnCreateSceneModel(Scene3DVolumetric scene, Mesh meshSurface)
        {
            return new SceneModelTexturedSurfaceScan3D(new SceneModelConfig<Scene3DVolumetric>(scene), meshSurface);
        }

    }

	/// <summary>
	/// The third type argument is the texture bitmap, which goes to the mesh model together with
	/// the geometric model.
	/// </summary>
	public class SceneCapMesh : SceneCap<Scene, GeometricModel<ITriangleMeshCli>, BitmapSource, SceneModelMesh>
	{
		// Methods

		protected override SceneModelMesh OnCreateSceneModel(Scene scene, GeometricModel<ITriangleMeshCli> model, BitmapSource texture)
		{
			return new SceneModelMesh(new SceneModelConfig<Scene>(scene), model, texture);
		}

	}

    public class SceneCapBmp : SceneCap<Scene2D, Tuple<RasterImageHeader, Action<TextureHandle>, TransferFuncLutProvider<uint>>, SceneModelBmp>
    {
        protected override SceneModelBmp OnCreateSceneModel(Scene2D scene, Tuple<RasterImageHeader, Action<TextureHandle>, TransferFuncLutProvider<uint>> modelData)
        {
            // The tuple's items map in order to the texture header, the caller's texture fill
            // action and the transfer function provider.
            return new SceneModelBmp(new SceneModelConfig<Scene2D>(scene), modelData.Item1, modelData.Item2, modelData.Item3);
        }
    }
}
