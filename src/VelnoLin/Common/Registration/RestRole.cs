/*
 * Names two roles: standalone, or split across a client and server.
 */
namespace VelnoLin.Common.Registration
{
   public enum RestRole
   {
      Standalone,
      ClientServer
   }
}
