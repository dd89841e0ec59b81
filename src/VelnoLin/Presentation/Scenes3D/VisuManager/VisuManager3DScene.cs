/*
 * Drives a volumetric 3D scene. It can load a single textured mesh or a volume model, change mesh
 * opacity and the x-ray mouse radius, and place a square clipping polygon on the scene's clipping
 * plane. Most state changes end with a call to RenderScene. While volume settings are set, a
 * subscription to their color transfer function re-renders the scene on each edit.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.VisuManager;

internal sealed class VisuManager3DScene : VisuManager
{
    #region Fields

    private readonly SceneModelClippingPlane _sceneModelClipping;
    private readonly double _radiusXrayMouse;

    private readonly Scene3DVolumetric _scene3D;
    private readonly SceneCapTexturedMesh3D _sceneCapTexturedMesh3D;
    private readonly SceneModelBasic3DInteractors _sceneBasic3DInteractors;

    private VolumeRenderingVisSettings _visSettings;

    #endregion

    #region Properties

    public bool ToggleXrayMouse
    {
        // Reads only the first scene model, so it needs at least one model loaded. The setter
        // writes the same radius to every model, so the first one stands for all of them.
        get => _sceneCapTexturedMesh3D.GetAllSceneModels()[0].Radius != 0;
        set
        {
            foreach (var sceneModelTexturedSurfaceScan3D in _sceneCapTexturedMesh3D.GetAllSceneModels())
                sceneModelTexturedSurfaceScan3D.Radius = value ? _radiusXrayMouse : 0;
            _scene3D.RenderScene();
        }
    }


    #endregion

    public void SetLowerResolutionDuringInteraction(bool lowerResolution)
    {
        // Does nothing when the interactor model is null.
        _sceneBasic3DInteractors?.SetLowerResolutionDuringInteraction(lowerResolution);
    }

    public void DeactivateMouseRotation()
    {
        _sceneBasic3DInteractors.DeactivateRotation3D();
    }

    public void SetOpacity(Mesh mesh, double opacity)
    {
        _sceneCapTexturedMesh3D.GetSceneModel(mesh, _scene3D).Opacity = opacity;
        _scene3D.RenderScene();
    }

    public double GetOpacity(Mesh mesh)
    {
        return _sceneCapTexturedMesh3D.GetSceneModel(mesh, _scene3D).Opacity;
    }

    public void UnloadMesh()
    {
        _sceneCapTexturedMesh3D.RemoveAllData();
        _sceneCapTexturedMesh3D.Deactivate();
        _scene3D.RenderScene();
    }

    public void SetMesh(Mesh mesh, double opacity)
    {
        // The old data is cleared first, so the scene holds only this mesh. Its first scene model
        // is sent to the mesh renderers and made interactive before the scene is activated.
        _sceneCapTexturedMesh3D.RemoveAllData();
        _sceneCapTexturedMesh3D.AddData(mesh);
        var models = _sceneCapTexturedMesh3D.GetSceneModels(mesh);
        models[0].TargetRendererGroup = _scene3D.RendererGroup.SurfaceRendererGroup.MeshRenderers;
        models[0].EnableInteracting = true;
        models[0].Opacity = opacity;
        _sceneCapTexturedMesh3D.Activate();
        _scene3D.RenderScene();
    }

    public void SetVolume(VolumeScan volScan, VolumeRenderingVisSettings settings, Action<TimeSpan> finishedCallback)
    {
        // Unsubscribes from the previous settings before replacing them. Without this, edits to
        // discarded settings would still trigger renders, and calling this again would attach the
        // handler twice.
        if (_visSettings != null)
            _visSettings.TFModelColor.TransferFunctionModelUpdated -= TfModelUpdate;
        _visSettings = settings;
        if (_visSettings != null)
            _visSettings.TFModelColor.TransferFunctionModelUpdated += TfModelUpdate;

        if (volScan != null)
        {
            // Ray-casting scenes get a bricking model, multi-oriented when configured. Other
            // scenes get a plain volume model. In every case, including a null scan, the callback
            // receives the TimeSpan returned by RenderScene.
            if (_scene3D is Scene3DRayCasting)
            {
                if (PresentationConfiguration.UseMultiOrientedBricking)
                {
                    var model =
                        new SceneModelVolumeRayCastingMOBricking(new SceneModelConfig<Scene3DVolumetric>(_scene3D),
                            volScan.OriginalID, settings);
                    model.Activate();
                }
                else
                {
                    var model = new SceneModelVolumeRayCastingBricking(new SceneModelConfig<Scene3DVolumetric>(_scene3D), volScan.OriginalID, settings);
                    model.Activate();
                }
            }
            else
            {
                var model = new SceneModelVolume3D(new SceneModelConfig<Scene3DVolumetric>(_scene3D),
                    volScan.OriginalID, settings);
                model.Activate();
            }
            finishedCallback(_scene3D.RenderScene());
        }
        else
            finishedCallback(_scene3D.RenderScene());
    }

    /// <summary>
    /// Re-renders the scene whenever the color transfer function of the current settings reports an
    /// update.
    /// </summary>
    private void TfModelUpdate(object sender, EventArgs e)
    {
        _scene3D.RenderScene();
    }
    public void Clip()
    {
        _sceneModelClipping.Polygon = CalculateClippingPlanePolygon();
        _scene3D.RenderScene();
    }

    private PolygonCliFloat CalculateClippingPlanePolygon()
    {
        Vector3D u = default, v = default;
        // The half-side is 0.9 of the scene radius. For example, a radius of 100 gives a half-side
        // of 90, so the square is 180 wide along both DirU and DirV and centred on P.
        var scale = 0.9   ;
        scale *= _scene3D.SceneExtent.Radius;
        u = _scene3D.ClippingPlane.DirU;
        u.Normalize();
        u *= scale;
        v = _scene3D.ClippingPlane.DirV;
        v.Normalize();
        v *= scale;
        var polygon = new PolygonCliFloat();
        // The corners go in order -u-v, -u+v, +u+v, +u-v. This walks around the square without
        // crossing itself.
        polygon.AddVertex(_scene3D.ClippingPlane.P - u - v);
        polygon.AddVertex(_scene3D.ClippingPlane.P - u + v);
        polygon.AddVertex(_scene3D.ClippingPlane.P + u + v);
        polygon.AddVertex(_scene3D.ClippingPlane.P + u - v);
        return polygon;
    }

    /// <summary>
    /// Empty override, so BCGIP changes do nothing in this scene.
    /// </summary>
    protected override void OnBCGIPChanged()
    {
    }
}
