/*
 * Finds the system ODBC datasource for the XG SQL Server database and returns its descriptor with
 * two optional settings filled in. It queries all SQL Server system datasources and keeps the
 * single x64 one named XgDatabaseName. It rejects that datasource if any key other than Database
 * or Description appears in KeysPopulatedWithDefaultValues, and otherwise sets those two keys to
 * XgDatabaseName and XgDescription. Every failure, exceptions included, returns null with
 * errorMessage set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Advanced.OdbcManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;



namespace VelnoLin.Business.Provisioning.Helper
{
    public abstract class XgDatabaseManager
    {
        /// <summary>
        /// Both fields are public, non-readonly and read on each call, so changing them changes the
        /// name filter and the values written.
        /// </summary>
        public static string XgDatabaseName = "Evaluation_Classic";
        public static string XgDescription = "Automated ODBC setup for Workflow development/testing";

        public static SqlServerDatasourceDescriptor GetXgOdbcDatasourceDescriptor(out string    errorMessage, 
                                                                                   ICollection<string> warnings)
        {
            try
            {
                Assertion.NotNull(warnings, () => warnings);
                var datasourceDescriptors = new OdbcHandler()
                                                        .QuerySqlServerSystemDatasources(out   errorMessage,
                                                                                         warnings);
                if (! string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Retrieving XG ODBC datasource failed. " + errorMessage;
                    return null;
                }

                // Names match without regard to case, and a datasource with the same name but
                // another architecture is dropped.
                datasourceDescriptors = datasourceDescriptors.Where(d => string.Equals(d.Identifier.Name, XgDatabaseName, StringComparison.InvariantCultureIgnoreCase) 
                                                                      && d.Identifier.ProcessorArchitecture == ProcessorArchitecture.X64)
                                                             .ToList();

                // Zero matches and duplicates both fail. For example, two matches give "Unexpected
                // number of ODBC datasources: '2'." followed by the still-empty errorMessage.
                if (datasourceDescriptors.Count != 1)
                {
                    errorMessage = $"Retrieving XG ODBC datasource failed. Unexpected number of ODBC datasources: '{datasourceDescriptors.Count}'. {errorMessage}";
                    return null;
                }

                var descriptor = datasourceDescriptors.First();

                var optionalProperties = new[] 
                                        {new {PropertyName = "Database",    DefaultValue = XgDatabaseName, SetValue = new Action<string>(v =>{descriptor.Database  = v;})},
                                         new {PropertyName= "Description",  DefaultValue = XgDescription,  SetValue = new Action<string>(v =>{descriptor.Description = v;})}
                                        };

                // Only Database and Description may appear in KeysPopulatedWithDefaultValues.
                // Example: ["Server", "Description"] gives missingKeys ["Server"] and a message
                // ending "missing: Server.".
                var missingKeys = descriptor.KeysPopulatedWithDefaultValues.Where(k =>optionalProperties.All(op => op.PropertyName != k)).ToList();

                if (missingKeys.Any())
                {
                    errorMessage = "Retrieving XG ODBC datasource failed. Required ODBC information is missing: " 
                                 + string.Join(",", missingKeys) + ".";
                    return null;
                }


                
                // Only the optional keys named in that list are overwritten. For example,
                // ["Database"] sets Database to XgDatabaseName and leaves Description as read.
                optionalProperties.Where(op => descriptor.KeysPopulatedWithDefaultValues.Any(k=>k == op.PropertyName))
                                          .ToList()
                                          .ForEach(op => op.SetValue(op.DefaultValue));

                return descriptor;
            }
            catch (Exception ex)
            {
                // Exceptions from the query, the filtering or the setters end up here and are
                // turned into errorMessage by ToLogMessage with this prefix.
                errorMessage = ex.ToLogMessage("Error on retrieving XG ODBC datasource descriptor.");
                return null;
            }
        }
    }
}
