namespace VelnoLin.Infrastructure.Advanced.SqlServerManagement
{
   /// <summary>
   /// This class is used to generate a SQL server data source string in the typical MSSQL format from its components
   /// </summary>
   public static class SqlServerDataSourceGenerator
   {
      /// <summary>
      /// Generates a SQL server data source string in the typical MSSQL format from its components
      /// </summary>
      public static string GenerateDataSource(string serverName, string serverInstanceName, int? serverPort = null)
      {
         // Without a port: "srv\inst" or just "srv". A blank or whitespace instance is left out.
         if (serverPort == null)
         {
            if (!string.IsNullOrWhiteSpace(serverInstanceName))
               return serverName + @"\" + serverInstanceName;

            return serverName;
         }

         // With a port the comma goes last, e.g. "srv", "inst", 1433 gives "srv\inst,1433";
         // without an instance it gives "srv,1433".
         if (!string.IsNullOrWhiteSpace(serverInstanceName))
            return $@"{serverName}\{serverInstanceName},{serverPort.Value}";
         else
            return $@"{serverName},{serverPort.Value}";
      }
   }
}
