using System.Data.Common;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines a description for parameters that has been executed on a database statement command.
    /// </summary>
    /// <typeparam name="TDbParameter">Specifies the parameter type that has been executed in the database. The type has to match the generic type of the assigned command object.</typeparam>
    public interface IParameterDescriptor<TDbParameter>
        where TDbParameter : DbParameter
    {
        /// <summary>
        /// Specifies the name of the parameter.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Specifies the value of the parameter.
        /// </summary>
        object Value { get; set; }
    }

    /// <summary>
    /// Defines a description for parameters that has been executed on a database statement command.
    /// </summary>
    /// <typeparam name="TDbParameter">Specifies the parameter type that has been executed in the database. The type has to match the generic type of the assigned command object.</typeparam>
    /// <typeparam name="TDbType">Specifies the parameter statement type.</typeparam>
    public interface IParameterDescriptor<TDbParameter, TDbType> : IParameterDescriptor<TDbParameter>
        where TDbParameter : DbParameter
        where TDbType : System.Enum
    {
        /// <summary>
        /// Specifies the command type of the parameter in the database command (e.g. SqlDbType, OracleDbType...).
        /// </summary>
        TDbType DbType { get; set; }
    }
}
