namespace Evvovik.Quatato.Visualization.DX
{
    // The Direct3D half of Texture3DDX. Direct3D is not part of this build (see D3DConfig.Direct3D.cs): no
    // volume texture is created or filled from the native volumes, so there is nothing to clean up.

    public unsafe partial class Texture3DDX
    {
        protected virtual void SetData(void* volume)
        {
        }

        protected virtual void SetData(void* volume, void* gradientVolume)
        {
        }

        protected virtual void SetData(void* volume, void* gradientVolume, int bricks)
        {
        }

        protected virtual void SetData(void* volume, void* gradientVolume, int bricks, int current)
        {
        }

        private void Cleanup()
        {
        }
    }
}
