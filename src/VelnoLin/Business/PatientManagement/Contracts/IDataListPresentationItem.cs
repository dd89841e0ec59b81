/*
 * A list slot that receives its data now or from a task, and resets.
 */
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement.Contracts
{
  public interface IDataListPresentationItem<T>
  {
    void AttachData(T dataObject);

    void AttachDataAsync(Task<T> task);

    int Index { get; set; }

    void Reset();

    bool IsEmpty { get; }
  }
}
