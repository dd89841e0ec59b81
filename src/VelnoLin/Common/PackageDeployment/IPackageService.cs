using System.Collections.Generic;
using System.ServiceModel;


namespace VelnoLin.Common.PackageDeployment
{
   /// <summary>
   /// Service that provides server side deployment to client environments
   /// </summary>
   [ServiceContract( Namespace = "http://vendor.example/imaging/fenterix/services" )]
   public interface IPackageService
   {
      /// <summary>
      /// Get information about packages available on the server.
      /// </summary>
      [OperationContract]
      IEnumerable< PackageInfoInternal > GetAll();

      /// <summary>
      /// Get packaged content up-to-date by pkg name (archive containing multiple files incl. manifest)
      /// </summary>
      [OperationContract]
      byte[] Get( string packageName );
   }
}
