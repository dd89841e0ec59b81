namespace Evvovik.Api.Common.V2.MediaFrame
{
  /// <summary>
  /// The turn of a 3D view about its three axes.
  /// </summary>
  public class Rotation
  {
    public Rotation(double u, double v, double z)
    {
      this.U = u;
      this.V = v;
      this.Z = z;
    }

    public double U { get; private set; }
    public double V { get; private set; }
    public double Z { get; private set; }
  }
}
