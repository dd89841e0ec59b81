/*
 * Holds a SQL Server parameter's name, SqlDbType and untyped value in a mutable descriptor for the
 * IParameterDescriptor contract.
 */
using System.Data;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    internal class SqlParameterDescriptor : IParameterDescriptor<SqlParameter, System.Data.SqlDbType>
    {
        public SqlDbType DbType { get; set; }
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
