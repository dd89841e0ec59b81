namespace Evvovik.Business.TransferFunctionEditor.Contracts.PointStack
{
    /// <summary>
    /// A control point as the transfer function editor's view models list it.
    /// </summary>
    public interface IControlPointViewModel
    {
    }
}
