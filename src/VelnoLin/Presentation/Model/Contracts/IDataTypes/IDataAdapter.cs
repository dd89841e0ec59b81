/*
 * Contract that wraps one data object of type T, initialized synchronously or asynchronously and
 * then read through Data.
 */
using System.Threading.Tasks;

namespace VelnoLin.Presentation.Model.Contracts.IDataTypes
{
    public interface IDataAdapter<T>
    {
        T Data { get; }

        void Initialize(T data);
        Task InitializeAsync(T data);
        bool IsInitialized();
    }
}
