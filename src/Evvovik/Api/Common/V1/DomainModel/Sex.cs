/*
 * Patient sex with explicit values; Unknown is zero and therefore the default value.
 */
namespace Evvovik.Api.Common.V1.DomainModel
{
  public enum Sex
  {
    Unknown = 0,
    Male = 1,
    Female = 2,
  }
}
