/*
 * Holds one brick's native Min, Max and Translation vectors with its fill flag, id and center.
 * Dispose frees each vector that is set, then clears all three pointers, so a second Dispose frees
 * nothing again.
 */
using System;
using System.Windows.Media.Media3D;

internal class Brick : IDisposable
{
    public unsafe VelnoLin.Tools.CppLib.kg* Min;
    public unsafe VelnoLin.Tools.CppLib.kg* Max;
    public unsafe VelnoLin.Tools.CppLib.kg* Translation;
    public bool Filled;
    public int Id;
    public Point3D Center;

    private unsafe void ReleaseVectors()
    {
        if (Min != null)
            Module1.@delete(Min, 12ul);
        if (Max != null)
            Module1.@delete(Max, 12ul);
        if (Translation != null)
            Module1.@delete(Translation, 12ul);
        Min = null;
        Max = null;
        Translation = null;
    }

    /// <summary>
    /// Only the disposing path releases the vectors; a call with false leaves them in place.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            ReleaseVectors();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
