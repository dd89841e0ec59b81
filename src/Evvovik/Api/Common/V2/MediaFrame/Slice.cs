using System.Windows.Media.Media3D;

namespace Evvovik.Api.Common.V2.MediaFrame
{
  /// <summary>
  /// A plane through a volume: its two direction vectors and its centre point.
  /// </summary>
  public class Slice
  {
    public Slice(Vector3D u, Vector3D v, Point3D centerPoint)
    {
      this.U = u;
      this.V = v;
      this.CenterPoint = centerPoint;
    }

    public Vector3D U { get; private set; }
    public Vector3D V { get; private set; }
    public Point3D CenterPoint { get; private set; }
  }

  public enum SliceOrientationForVolSliceMediaFrame
  {
    Axial,
    Coronal,
    Sagittal
  }

  public enum SliceOrientationForThickSliceMediaFrame
  {
    Coronal,
    FlippedCoronal,
    Sagittal,
    FlippedSagittal
  }

  public enum SliceOrientationForCurvedSliceMediaFrame
  {
    Coronal,
    FlippedCoronal,
    Sagittal
  }
}
