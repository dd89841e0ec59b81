using System;
using Microsoft.Practices.Prism.Modularity;

namespace VelnoLin.Tools.Extensions.Modularity.Contracts
{
    /// <summary>
    /// Describes a framework module.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class FenterixModuleAttribute : Attribute
    {
        /// <summary>
        /// The attribute only stores values; nothing in this file reads or validates them, so
        /// ordering, role and dependency rules live with whatever reads the attribute.
        /// </summary>
        private string _moduleName;

        /// <summary>
        /// The default load order is 100000, hence any equal or higher load order will be loaded after framework modules.
        /// For framework assemblies, see the <see cref="DefaultLoadOrderExternalModules"/> for assemblies.
        /// </summary>
        public const int DefaultLoadOrder = 100000;

        /// <summary>
        /// The default load order for framework assemblies is 1000000, each even higher number should be loaded after the default assembly load order.
        /// Lets say you have ModuleA that references a soon-to-be-deprecated ModuleB and a newer ModuleC.
        /// Obviously, ModuleB must never be loaded if ModuleC is ready for use.
        /// Therefore, ModuleB should specify a LoadOrder of 1000010 and ModuleC one lower so that ModuleC is loaded first.
        /// For framework modules, see the <see cref="DefaultLoadOrder"/> for modules.
        /// </summary>
        public const int DefaultLoadOrderExternalModules = 1000000;

        #region Properties
        /// <summary>
        /// The name of the Module, used to identify it from within the <see cref="CompositeWpfElement"/>.
        /// Use <see cref="DependsOn"/> to declare a dependency to another module, represented by its module name.
        /// </summary>
        public string ModuleName
        {
            get { return _moduleName; }
            set
            {
                // Stored as given; null or empty names are not rejected here.
                _moduleName = value;
            }
        }

        private bool _onDemand;

        /// <summary>
        /// **This property is obsolete**
        /// Not used anymore. Remove the usage of this attribute, since it's not used for anything anymore.
        /// If you want to prevent modules from loading, build a different Bitheon accordingly.
        /// Indicates whether the module will be initialized when the application will be started.
        /// The default value is false, which means that the module will be initialized during the application startup.
        /// If OnDemand is <see langword="true"/>, it is then up to the developer to manually delegate initialization to the <see cref="IModuleManager"/>.
        /// </summary>
        [Obsolete("Remove the usage of this attribute. It is not used anymore.")]
        public bool OnDemand
        {
            get { return _onDemand; }
            set
            {
                // Still stored so that existing usages compile, but no code shown reads it.
                _onDemand = value;
            }
        }

        private string _includeInRoles;
        /// <summary>
        /// This is one of the major pillars of customization in the framework. This property configures in what roles the current module should be active.
        /// The name of the roles should be separated by commas.
        /// If there are no roles specified, the user is introduced to the the system using the default role.
        /// That means that any given module will be loaded unless otherwise specified, hence all modules are default role enabled by default.
        /// If you specify only one role explicitly, the modules will not be loaded unless the user is in the specified role.
        /// Specifying multiple roles will cause the module to be loaded if the user is in <b>ANY</b> one of the specified roles.
        /// </summary>
        public string IncludeInRoles

        {
            get { return _includeInRoles; }
            set
            {
                // Kept as the raw comma-separated string; splitting, trimming and empty entries
                // are left to the reader of the attribute.
                _includeInRoles = value;
            }
        }

        /// <summary>
        /// Defaults to 0 when not set, which is below both DefaultLoadOrder and
        /// DefaultLoadOrderExternalModules.
        /// </summary>
        private int _loadOrder;

        /// <summary>
        /// This sets a load order for the module.
        /// Modules with the same loadOrder will not be deterministically ordered.
        /// To configure a particular order use a higher loadOrder for modules that should be loaded after others.
        /// </summary>
        /// <remarks>
        /// <para>
        /// DO NOT USE AN ORDER ANYMORE!
        /// The load order will overlap with any <see cref="DependsOn"/> definitions at any time without warning.
        /// </para>
        /// <para>
        /// It supports up to six(!) decimal places, 
        /// hence one million possible unique module load sequences until one load order is statically
        /// overruled by another module.
        /// Nevertheless, relative and topological load orders are highly welcomed.
        /// </para>
        /// <para>
        /// The default load order is 100000, hence any equal or higher load order will be loaded after framework modules.
        /// For framework assemblies, see the <see cref="DefaultLoadOrderExternalModules"/> for assemblies.
        /// </para>
        /// <para>
        /// The default load order for framework assemblies is 1000000, each even higher number should be loaded after the default assembly load order.
        /// Lets say you have ModuleA that references a soon-to-be-deprecated ModuleB and a newer ModuleC.
        /// Obviously, ModuleB must never be loaded if ModuleC is ready for use.
        /// Therefore, ModuleB should specify a LoadOrder of 1000010 and ModuleC one lower so that ModuleC is loaded first.
        /// For framework modules, see the <see cref="DefaultLoadOrder"/> for modules.
        /// </para>
        /// </remarks>
        public int LoadOrder
        {
            get { return _loadOrder; }
            set
            {
                // Any int is accepted, including negative values and values above the six digits
                // the remarks describe.
                _loadOrder = value;
            }
        }

        /// <summary>
        /// Stays null when the attribute does not set it, so readers have to treat null as "no
        /// dependencies".
        /// </summary>
        private string[] _dependsOn;
        /// <summary>
        /// Use this property to tell the prism module loader what modules to load before your module can be loaded successfully.
        /// Use the module names, listed in this property, separated by comma (without spaces in between!).
        /// If this attribute is not provided, there are no dependencies at all.
        /// It can still be the case that a dependency is created due to assembly loading reasons, e.g. if your module
        /// references another assembly/module without creating a framework module yourself (which would make it known to the composite wpf module loader).
        /// You can not only reference framework modules, but also assembly names.
        /// Also, you must not know the exact assembly or module name.
        /// You can also set ranges of dependencies so that your module still works even if exceed a control id range.
        /// If you do so, of course you need to know if your module already exceeds the range for things like starting of new commands.
        /// </summary>
        public string[] DependsOn
        {
            get { return _dependsOn; }
            set
            {
                // The array is stored by reference, so changing it afterwards changes what this
                // attribute reports.
                _dependsOn = value;
            }
        }

        private bool _isLegacy;
        /// <summary>
        /// Use this property to tell the framework check that affected modules and assemblies must be marked as legacy.
        /// </summary>
        public bool IsLegacy
        {
            get { return _isLegacy; }
            set
            {
                // Defaults to false when not set.
                _isLegacy = value;
            }
        }
        #endregion
    }
}
