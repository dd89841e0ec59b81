/*
 * Declares probing a directory for packages and loading a manifest from zipped package bytes.
 */
using System.Collections.Generic;


namespace VelnoLin.Common.PackageDeployment
{
   internal interface IPackageHelper
   {
      List< PackageProbingResult > Probe( string directory );
      ManifestInfo LoadManifestFromZippedPackage( byte[] zippedPackage );
   }
}
