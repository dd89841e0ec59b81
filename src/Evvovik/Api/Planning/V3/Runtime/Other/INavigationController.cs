/*
 * Pairs a flag saying whether the output phase can be opened with the opening call, which returns
 * a bool.
 */
namespace Evvovik.Api.Planning.V3.Runtime.Other {
  public interface INavigationController {
    bool CanOpenOutputPhase { get; }

    bool OpenOutputPhase();

  }
}
