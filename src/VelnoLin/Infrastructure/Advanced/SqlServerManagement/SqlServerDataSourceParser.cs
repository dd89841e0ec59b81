using VelnoLin.Infrastructure.Core.Assertions;
using System.Text.RegularExpressions;

namespace VelnoLin.Infrastructure.Advanced.SqlServerManagement
{
   /// <summary>
   /// This class is used to parse a SQL server data source string in the typical MSSQL format<br/>
   /// (e. g. '[SERVER_NAME][\[SERVER_INSTANCE]][,[SERVER_PORT]]')
   /// </summary>
   public abstract class SqlServerDataSourceParser
   {
      private static Regex _serverNameRegex;


      static SqlServerDataSourceParser()
      {
         // Every part is optional. Text before a backslash is the server, text after it up to a
         // comma is the instance, and digits after the comma are the port.
         _serverNameRegex = new Regex(@"^(?<SERVER_NAME>[^\\,]+)?(\\(?<SERVER_INSTANCE>[^,]+))?\s*(,\s*(?<SERVER_PORT>\d+))?$", RegexOptions.Compiled);
      }

      /// <summary>
      /// Parse a SQL server data source string in the typical MSSQL format<br/>
      /// (e. g. '[SERVER_NAME][\[SERVER_INSTANCE]][,[SERVER_PORT]]')
      /// </summary>
      /// <returns>A <see cref="ValueTuple" /> containing the server name, instance name and port number.</returns>
      /// <exception cref="SqlServerDataSourceParseException">Data source could not be parsed</exception>
      public static (string ServerName, string ServerInstance, int? ServerPort) Parse(string dataSource)
      {
         // Null is rejected here, while TryParse returns a failure tuple for null instead.
         Assertion.NotNull(dataSource, nameof(dataSource));

         var (success, serverName, serverInstance, serverPort) = InternalTryParse(dataSource);

         if (success)
            return (serverName, serverInstance, serverPort);

         throw new SqlServerDataSourceParseException($"Error parsing data source '{dataSource}'.");
      }

      /// <summary>
      /// Try to parse a SQL server data source string in the typical MSSQL format<br/>
      /// (e. g. '[SERVER_NAME][\[SERVER_INSTANCE]][,[SERVER_PORT]]')
      /// </summary>
      /// <param name="dataSource"></param>
      /// <returns>Success ([true|false]), the parsed server name, the parsed server instance and the parsed port</returns>
      public static (bool Success, string ServerName, string ServerInstance, int? ServerPort) TryParse(string dataSource)
      {
         return InternalTryParse(dataSource);
      }

      /// <summary>
      /// Internal method to try to parse a SQL server data source string in the typical MSSQL format<br/>
      /// (e. g. '[SERVER_NAME][\[SERVER_INSTANCE]][,[SERVER_PORT]]')
      /// </summary>
      private static (bool Success, string ServerName, string ServerInstance, int? ServerPort) InternalTryParse(string dataSource)
      {
         // Null, empty and whitespace input all fail with empty strings and no port, never null
         // strings.
         if (string.IsNullOrWhiteSpace(dataSource))
            return (false, string.Empty, string.Empty, null);

         var matches = _serverNameRegex.Match(dataSource);

         if (matches.Success == false)
            return (false, string.Empty, string.Empty, null);

         var serverName = matches.Groups["SERVER_NAME"].Value;
         // Groups that did not match give an empty Value, not null, so missing parts come back as
         // "".
         var serverInstance = matches.Groups["SERVER_INSTANCE"].Value;

         int? serverPort = null;
         var parsedInt = 0;
         // Only digits are matched, so TryParse fails only on overflow; such a port is then
         // returned as null while the parse still reports success.
         if (int.TryParse(matches.Groups["SERVER_PORT"].Value, out parsedInt))
            serverPort = parsedInt;

         return (true, serverName, serverInstance, serverPort);
      }
   }
}
