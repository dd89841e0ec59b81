/*
 * Exposes a list of URL reservation entries.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IUrlReservation
  {
    IList<UrlReservationInfo> UrlReservationInfos { get; }
  }
}
