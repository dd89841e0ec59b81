/*
 * A titled transfer function with a guid id and a read-only list of control points, which can be
 * extended singly or by range.
 */
using System;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.TransferFunction
{
    public interface ITransferFunctionModel
    {
        string Title { get; set; }
        Guid Id {get;set;}
        IFenterixReadOnlyList<IControlPointModel> ControlPoints {get;}

        void AddControlPoint(IControlPointModel controlPoint);
        void AddControlPointRange(System.Collections.Generic.IEnumerable<IControlPointModel> controlPoints);
    }
}
