/*
 * Builds presentation items from an index, a source object or another item.
 */
namespace VelnoLin.Business.PatientManagement.Contracts
{
  public interface IDataListPresentationItemFactory<T>
  {
    T Create(int index);
    T Create(object source);
    T Create(T original);
  }
}
