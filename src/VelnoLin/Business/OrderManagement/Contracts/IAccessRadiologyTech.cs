using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.OrderManagement.Contracts
{
  /// <summary>
  /// define a model that has an assigned radiology technician
  /// </summary>
  public interface IAccessRadiologyTech
  {
    /// <summary>
    /// The assigned radiology techician model
    /// </summary>
    IUserModel RadiologyTech { get; set; }
  }
}
