using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Modularity;

/// <summary>
/// The "moduleFilter" section of the program's .config file: the modules to load, by module name, e.g.
/// &lt;moduleFilter&gt;&lt;includedModules&gt;&lt;add name="Business.Export" /&gt;&lt;/includedModules&gt;&lt;/moduleFilter&gt;.
/// </summary>
public class ModuleFilterSection : ConfigurationSection
{
    [ConfigurationProperty("includedModules", IsDefaultCollection = false)]
    [ConfigurationCollection(typeof(ModuleElement))]
    public ModuleElementCollection IncludedModules => (ModuleElementCollection)base["includedModules"];
}

/// <summary>
/// The modules named in a <see cref="ModuleFilterSection"/>.
/// </summary>
public class ModuleElementCollection : ConfigurationElementCollection
{
    protected override ConfigurationElement CreateNewElement() => new ModuleElement();

    protected override object GetElementKey(ConfigurationElement element) => ((ModuleElement)element).Name;

    /// <summary>
    /// The elements as T. ModuleFilter reads the names through Cast; as an instance method this one is found before the
    /// global ObjectExtensions.Cast(object), which would cast the whole collection.
    /// </summary>
    public IEnumerable<T> Cast<T>() => Enumerable.Cast<T>(this);
}

/// <summary>
/// One module, by its module name.
/// </summary>
public class ModuleElement : ConfigurationElement
{
    [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
    public string Name => (string)base["name"];
}
