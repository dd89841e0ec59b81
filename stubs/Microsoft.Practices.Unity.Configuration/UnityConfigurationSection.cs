// Stand-in for UnityConfigurationSection of Unity 2/3 (Microsoft.Practices.Unity.Configuration): the "unity" section of
// a program's .config file, applied to a container by Configure. It reads the plain form
//   <unity><container><register type="..." mapTo="..." name="..."><lifetime type="singleton|hierarchical"/></register></container></unity>
// (type names as Type.GetType takes them); aliases, namespaces, named containers, injection elements and extension
// elements of the real section are not read.
using System;
using System.Configuration;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Practices.Unity.Configuration
{
    public class UnityConfigurationSection : ConfigurationSection
    {
        private XElement _section = new XElement("unity");

        protected override void DeserializeSection(XmlReader reader)
        {
            _section = XElement.Load(reader);
        }

        /// <summary>Registers every register element of the section's container elements.</summary>
        public IUnityContainer Configure(IUnityContainer container)
        {
            foreach (var register in _section.Elements("container").Elements("register"))
            {
                var from = Type.GetType((string)register.Attribute("type"), true);
                var to = register.Attribute("mapTo") == null ? from : Type.GetType((string)register.Attribute("mapTo"), true);
                container.RegisterType(from, to, (string)register.Attribute("name"), Lifetime((string)register.Elements("lifetime").Attributes("type").FirstOrDefault()));
            }

            return container;
        }

        private static LifetimeManager Lifetime(string type)
        {
            switch (type)
            {
                case null:
                case "transient":
                    return null;
                case "singleton":
                    return new ContainerControlledLifetimeManager();
                case "hierarchical":
                    return new HierarchicalLifetimeManager();
                default:
                    throw new ConfigurationErrorsException($"Unknown lifetime \"{type}\" in the unity section.");
            }
        }
    }
}
