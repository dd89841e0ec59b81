/*
 * Converts oriented rectangles between the Tools and Quatato types by copying the P, U and V
 * members, and turns a Tools rectangle into an oriented plane.
 */
using Evvovik.Quatato.Utilities;

namespace VelnoLin.Presentation.Scenes3D.Extensions
{
  using Tools = VelnoLin.Tools;

  public static class OrientedRectangleExtensions
  {
    public static Tools.Extensions.Media.OrientedRectangle ToFenterix(this OrientedRectangle content)
    {
      Tools.Extensions.Media.OrientedRectangle r = new Tools.Extensions.Media.OrientedRectangle();

      r.P = content.P;
      r.U = content.U;
      r.V = content.V;
      return r;
    }

    public static OrientedRectangle ToQuatato(this Tools.Extensions.Media.OrientedRectangle content)
    {
          OrientedRectangle orientedRectangle = new OrientedRectangle();
      orientedRectangle.P = content.P;
      orientedRectangle.U = content.U;
      orientedRectangle.V = content.V;
      return orientedRectangle;
    }


    public static OrientedPlane ToPlane(this Tools.Extensions.Media.OrientedRectangle rect)
    {
      // A rectangle equal to its type's default gives the default plane instead of one built from
      // its members.
      if (rect == default(Tools.Extensions.Media.OrientedRectangle))
        return default(OrientedPlane);
      return new OrientedPlane(rect.P, rect.U, rect.V);
    }
  }
}
