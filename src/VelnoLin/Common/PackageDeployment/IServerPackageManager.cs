/*
 * Declares server-side package handling: listing packages, saving or updating zipped bytes by
 * name, trying deletion, and loading containers.
 */
using System.Collections.Generic;


namespace VelnoLin.Common.PackageDeployment
{
   public interface IServerPackageManager
   {
      IEnumerable<PackageInfoInternal> Packages { get; }
      void SaveOrUpdatePackage( string packageName, byte[] zippedPackage );
      void TryDelete( string packageName );
      PackageContainer LoadPackage( string packageName );
   }
}
