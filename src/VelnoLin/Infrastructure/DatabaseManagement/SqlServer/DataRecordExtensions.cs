/*
 * Reads one named column from an IDataRecord as T. A failed lookup is rethrown as
 * InvalidOperandException wrapping the cause, DBNull becomes default(T), and other values are cast
 * directly.
 */
using Microsoft.SqlServer.Management.Dmf;
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.Data;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    internal static class DataRecordExtensions
    {
        public static T GetValueAs<T>(this IDataRecord dataRecord, string dbFieldName)
        {
            Assertion.NotNull(dataRecord, nameof(dataRecord));

            object dbValue;
            try
            {
                dbValue = dataRecord[dbFieldName];
            }
            catch (Exception ex)
            {
                throw new InvalidOperandException($"Unable to access field '{dbFieldName}' of dataRecord.", ex);
            }

            if (dbValue == DBNull.Value)
            {
                return default;
            }

            // This is an unboxing cast, so the stored type must match T: an int column read as
            // long throws InvalidCastException.
            return (T)dbValue;
        }
    }
}
