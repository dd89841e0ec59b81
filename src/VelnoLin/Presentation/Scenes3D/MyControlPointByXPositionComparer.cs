/*
 * Orders transfer-function control points by their Value, with null points sorted ahead of any
 * non-null point.
 */
#region Using

using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using System.Collections.Generic;

#endregion
namespace VelnoLin.Presentation.Scenes3D
{
    #region Using

    #endregion

    #region class MyControlPointByXPositionComparer

    public class MyControlPointByXPositionComparer : IComparer<IControlPointModel>
    {
        public int Compare(IControlPointModel x, IControlPointModel y)
        {
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                // Two nulls compare equal (0), a null x returns -1 and a null y returns 1.
                return ReferenceEquals(x, null) ? (ReferenceEquals(y,null) ?
                    0 : -1) : 1;
            }

            double result = 0.0;

            result = x.Value;
            // double.CompareTo places NaN before every number, so a NaN Value against 0.5 gives
            // -1.
            return result.CompareTo(y.Value);
        }
    }

    #endregion
}
