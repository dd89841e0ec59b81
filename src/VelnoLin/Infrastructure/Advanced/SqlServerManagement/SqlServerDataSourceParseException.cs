using VelnoLin.Infrastructure.Core.Exceptions;
using System;
using System.Runtime.Serialization;

namespace VelnoLin.Infrastructure.Advanced.SqlServerManagement
{
   /// <summary>
   /// This exception is thrown when a data source string could not be parsed.
   /// </summary>
   [Serializable]
   public class SqlServerDataSourceParseException : Exception
   {
      public SqlServerDataSourceParseException(string message) : base(message)
      {
      }

      /// <summary>
      /// The serialization constructor is needed because the type is marked Serializable.
      /// </summary>
      protected SqlServerDataSourceParseException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
   }
}
