/*
 * Copies SQL Server account fields between the DTO and the model, renaming UserName to LoginName
 * on the way in and back on the way out. The account type and password are copied as they are.
 */
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Extensions
{
    public static class SqlServerAccountExtensions
    {
        /// <summary>
        /// Overwrites the three mapped fields on an existing model and returns that same instance,
        /// so the call can be chained. Other fields of the target are left alone.
        /// </summary>
        public static SqlServerAccount CopyTo(this SqlServerAccountDto source, SqlServerAccount targetModel)
        {
            targetModel.SqlServerAccountType=source.SqlServerAccountType;
            targetModel.LoginName=source.UserName;
            targetModel.Password=source.Password;
            return targetModel;
        }

        public static SqlServerAccount ToSqlServerAccount(this SqlServerAccountDto sourceModel)
        {
            var model=new SqlServerAccount();
            model.SqlServerAccountType=sourceModel.SqlServerAccountType;
            model.LoginName=sourceModel.UserName;
            model.Password=sourceModel.Password;
            return model;
        }

        public static SqlServerAccountDto ToSqlServerAccountDto(this SqlServerAccount sourceModel)
        {
            var model=new SqlServerAccountDto();
            model.SqlServerAccountType=sourceModel.SqlServerAccountType;
            model.UserName=sourceModel.LoginName;
            model.Password=sourceModel.Password;
            return model;
        }
    }
}
