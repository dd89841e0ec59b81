/*
 * Exposes a read-only integer key for implementing models.
 */
namespace VelnoLin.Business.OrderManagement.Contracts
{
  public interface IAccessOrderModelKey
  {
    int Key { get; }
  }
}
