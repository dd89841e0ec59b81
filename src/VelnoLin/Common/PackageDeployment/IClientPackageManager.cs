/*
 * Declares client package operations: getting a deployment path and checking the server for
 * updates.
 */
namespace VelnoLin.Common.PackageDeployment
{
   public interface IClientPackageManager
   {
      string GetDeploymentPath();
      void CheckServerForPackageUpdates();
   }
}
