/*
 * Zero means success; other values name which separator or port check failed.
 */
namespace VelnoLin.Business.Provisioning.Model
{
  public enum UpdateFromFullInstanceNameReturnCode
  {
    OK = 0,
    InvalidNumberOfPortSeparators = 1,
    InvalidFormatOfPort = 2,
    InvalidNumberOfInstanceSeparators = 3
  }
}
