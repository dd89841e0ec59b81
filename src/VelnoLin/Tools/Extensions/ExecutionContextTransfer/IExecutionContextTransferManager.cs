/*
 * Collects IExecutionContextTransferHandler instances; CaptureValues and AssignValues move their
 * data as a single byte array.
 */
namespace VelnoLin.Tools.Extensions.ExecutionContextTransfer
{
    public interface IExecutionContextTransferManager
    {
        void RegisterHandler(IExecutionContextTransferHandler transferHandler);

        byte[] CaptureValues();

        void AssignValues(byte[] data);

        void ClearValues();
    }
}
