using VelnoLin.Business.Provisioning.TransitionSteps;

namespace VelnoLin.Business.Provisioning.Contracts
{
  /// <summary>
  /// Validation inputs for both shares. The two must not point to the same location; see
  /// MediaShareValidationErrorCode.
  /// </summary>
  public interface IMediaShareValidation
  {
    /// <summary>
    /// Gets and sets the path to local media share and the expected free space.
    /// </summary>
    MediaShareValidationRequestItem MediaShare { get; set; }

    /// <summary>
    /// Gets and sets the path to local secure media share and the expected free space.
    /// </summary>
    MediaShareValidationRequestItem SecureMediaShare { get; set; }

    MediaShareFolderValidationInfo MediaShareFolderValidationInfo { get; set; }
  }
}
