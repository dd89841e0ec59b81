/*
 * Declares an internal contract whose only member is a parameterless Release method.
 */
namespace VelnoLin.Tools.Async
{
    internal interface IAsyncLockHandleSource
    {
        void Release();
    }
}
