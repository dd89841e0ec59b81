using Microsoft.Win32;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Infrastructure.Advanced.OdbcManagement
{
    /// <summary>
    /// The datasource registry descriptor
    /// </summary>
    public class DatasourceRegistryDescriptor
    {
        private RegistryHive hive;
        private RegistryView view;
        private string dataSourceItemValue;
        private string dataSourceKey;

        /// <summary>
        /// IntitalizeS a new instance of the DatasourceRegistryDescriptor type
        /// </summary>
        /// <param name="identifier">The identifier object</param>
        public DatasourceRegistryDescriptor(DatasourceIdentifier identifier)
        {
            // This must run before the paths are built, so a null identifier or an empty name
            // fails before anything is derived.
            identifier.Assert();

            // Any type other than User maps to LocalMachine, so only the user scope uses
            // CurrentUser.
            Hive = identifier.DatasourceType == DatasourceType.User ? RegistryHive.CurrentUser : RegistryHive.LocalMachine;

            // Any architecture other than X86 maps to the 64-bit view, so only X86 selects the
            // 32-bit registry.
            View = identifier.ProcessorArchitecture == ProcessorArchitecture.X86 ? RegistryView.Registry32 : RegistryView.Registry64;

            // For the name "Sales" this gives Software\ODBC\ODBC.INI\ODBC Data Sources\Sales, the
            // list entry for the source.
            DataSourceItemValue = $@"{DataSourcesCollection}\{identifier.Name}";

            // For the name "Sales" this gives Software\ODBC\ODBC.INI\Sales, the key holding the
            // source's own settings.
            DataSourceKey = $@"{OdbcIni}\{identifier.Name}";
        }

        /// <summary>
        /// Gets the registry hive to use
        /// </summary>
        public RegistryHive Hive
        {
            get => hive;
            private set
            {
                hive = value;
            }
        }

        /// <summary>
        /// Gets the registry view to use
        /// </summary>
        public RegistryView View
        {
            get => view;
            private set
            {
                view = value;
            }
        }

        /// <summary>
        /// The registry key to create the datasource under
        /// </summary>
        public static string OdbcIni => @"Software\ODBC\ODBC.INI";

        /// <summary>
        /// Represents the datasource collection key
        /// </summary>
        public static string DataSourcesCollection => @"Software\ODBC\ODBC.INI\ODBC Data Sources";

        /// <summary>
        /// The data source item value
        /// </summary>
        public string DataSourceItemValue 
        { 
            get => dataSourceItemValue; 
            private set 
            {
                dataSourceItemValue = value;
            }
        }

        /// <summary>
        /// The registry key to create the item under
        /// </summary>
        public string DataSourceKey 
        { 
            get => dataSourceKey; 
            private set
            {
                dataSourceKey = value;
            }
        }

        /// <summary>
        /// Returns the string representation of the instance
        /// </summary>
        /// <returns>The string representation of the instance</returns>
        public override string ToString()
        {
            // Leaves out the two paths and reports only where the lookup goes, namely hive and
            // view.
            return string.Format("Registry hive: '{0}'. Registry view: '{1}'.", Hive, View);
        }
    }
}
