/*
 * Declares an empty internal class that has only a parameterless constructor.
 */
namespace WELVEZA.Business ;
using Evvovik.Sidexis.Presentation.Common.Contracts;
internal class WelvezaSdkErrors {
  public WelvezaSdkErrors() {
  }
}
