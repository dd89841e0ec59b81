using VelnoLin.Tools.Extensions.Events;
using System;

namespace VelnoLin.Business.PatientManagement.Contracts
{
  /// <summary>
  /// Event class for the publication of a permanently deleted patient
  /// </summary>
  public class PatientPermanentlyDeletedEvent : FenterixEvent<Guid>
  {
  }
}
