/*
 * Result object that pairs a bone value shift with a transfer function model. Both values are
 * assigned only in the constructor, and outside code can only read them afterwards.
 */
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;

namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    public class TransferFunctionEditorResult
    {
        public TransferFunctionEditorResult(double boneValueShift, ITransferFunctionModel transferFunction)
        {
            BoneValueShift = boneValueShift;
            TransferFunction = transferFunction;
        }

        public double BoneValueShift { get; private set; }

        public ITransferFunctionModel TransferFunction { get; private set; }
    }
}
