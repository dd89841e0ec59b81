
/*
 * Callback type taking a matrix and eye vector, returning an effect pointer.
 */
namespace Evvovik.Quatato.Visualization.DX
{
#pragma warning disable 1591

    public unsafe delegate ID3DXEffect* RenderLinesDelegate(D3DXMATRIX matrix, D3DXVECTOR4 eye);
#pragma warning restore 1591
}
