/*
 * Combinable issue flags for an import item; on its own, ShowDuplicateHint is treated by the
 * converters as no issue.
 */
using System;

namespace Evvovik.ImportModule.StateMachine
{
  [Flags]
  public enum ImportItemIssues
  {
    NoIssue = 0,
    VolumeIn32BitContext = 0x001,
    InvalidFileFormat = 0x002,
    HasDifferentOriginalPatient = 0x004,
    IsDuplicate = 0x008,
    IsThirdPartyVolume = 0x010,

    ShowDuplicateHint = 0x400,
  }
}
