using System.Collections.Generic;
using System.ServiceModel;

namespace VelnoLin.Common.PackageDeployment
{
   /// <summary>
   /// WCF facade of the package service over the server's package manager: the clients list the
   /// server's packages and download those they lack.
   /// </summary>
   [ServiceBehavior( ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.Single )]
   public class PackageServiceFacade : IPackageService
   {
      private readonly IServerPackageManager _serverPackageManager;

      public PackageServiceFacade( IServerPackageManager serverPackageManager )
      {
         _serverPackageManager = serverPackageManager;
      }

      public IEnumerable< PackageInfoInternal > GetAll()
      {
         return _serverPackageManager.Packages;
      }

      /// <summary>
      /// The zipped package; null if the server has no package of that name.
      /// </summary>
      public byte[] Get( string packageName )
      {
         return _serverPackageManager.LoadPackage( packageName )?.PackageContent;
      }
   }
}
