/*
 * Holds one SQLite command parameter as a name, a DbType and a value, exposed through both the
 * typed and the untyped parameter descriptor contracts, and every property is a plain read-write
 * field with no conversion.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System.Data;
using System.Data.SQLite;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    internal class SQLiteParameterDescriptor :
        IParameterDescriptor<SQLiteParameter, DbType>,
        IParameterDescriptor<SQLiteParameter>
    {
        #region Fields

        private DbType _dbType;
        private string _parameterName;
        private object _value;

        #endregion

        #region Properties

        public DbType DbType
        {
            get { return _dbType; }
            set { _dbType = value; }
        }

        public string Name
        {
            get { return _parameterName; }
            set { _parameterName = value; }
        }

        public object Value
        {
            get { return _value; }

            set
            {
                // The value is stored exactly as given, with no check against DbType, so null or a
                // value of another type is kept unchanged.
                _value = value;
            }
        }

        #endregion

        #region Constructors
        public SQLiteParameterDescriptor()
        {
        }
        #endregion
    }
}
