using VelnoLin.Tools.Extensions.Events;
using System;

namespace VelnoLin.Business.PatientManagement.Contracts
{
  /// <summary>
  /// Event class for the publication of a deleted patient (using the Guid as event argument, since it's not available via repository anymore)
  /// </summary>
  public class PatientDeletedEvent : FenterixEvent<Guid>
  {
  }
}
