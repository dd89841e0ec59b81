namespace Evvovik.Quatato.Visualization.DX
{
    // The Direct3D half of RenderEngineWpfDX. Direct3D is not part of this build (see D3DConfig.Direct3D.cs):
    // there is no back buffer surface to hand to the D3DImage, so nothing is invalidated.

    public partial class RenderEngineWpfDX
    {
        private void D3DImageInvalidate()
        {
        }
    }
}
