using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Infrastructure.Advanced.OdbcManagement
{
    /// <summary>
    /// The database source information
    /// </summary>
    public class DatasourceIdentifier
    {
        /// <summary>
        /// Nothing shown assigns registry, datasourceType or processorArchitecture, so they keep
        /// their defaults; only Name can change after construction.
        /// </summary>
        private readonly DatasourceRegistryDescriptor registry;
        private string name;
        private readonly DatasourceType datasourceType;
        private readonly ProcessorArchitecture processorArchitecture;

        /// <summary>
        /// The registry configuration descriptor
        /// </summary>
        /// <summary>
        /// Identifies a data source by name; by default a system data source in the 32-bit ODBC
        /// registry view, where the 32-bit programs that use it read it.
        /// </summary>
        public DatasourceIdentifier(string name, DatasourceType datasourceType = DatasourceType.System, ProcessorArchitecture processorArchitecture = ProcessorArchitecture.X86)
        {
            this.name = name;
            this.datasourceType = datasourceType;
            this.processorArchitecture = processorArchitecture;
            registry = new DatasourceRegistryDescriptor(this);
        }

        public DatasourceRegistryDescriptor Registry => registry;

        /// <summary>
        /// The display name given to the datasource
        /// </summary>
        public string Name 
        {
            get => name;
            set
            {
                // No check here; an empty or null name is only caught when Assert runs, such as
                // when a DatasourceRegistryDescriptor is built.
                name = value;
            }
        }

        /// <summary>
        /// The datasource type
        /// </summary>
        public DatasourceType DatasourceType => datasourceType;

        /// <summary>
        /// The datasource processor architecture type
        /// </summary>
        public ProcessorArchitecture ProcessorArchitecture => processorArchitecture;

        /// <summary>
        /// Returns the string representation of the instance
        /// </summary>
        /// <returns>The string representation of the instance</returns>
        public override string ToString()
        {
            // Registry is appended as-is, so this text also carries the hive and view; when
            // Registry is null the interpolation yields an empty string for it.
            return $"Name: '{Name}'. DatasourceType: '{DatasourceType}'. ProcessorArchitecture: '{ProcessorArchitecture}'. {Registry}";
        }
    }
}
