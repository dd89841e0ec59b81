using System;
using System.IO;
using System.Xml;

using VelnoLin.Infrastructure.Core.Exceptions;

using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.Configuration.Provider;

#nullable enable

namespace VelnoLin.Business.Provisioning.Configuration
{
	/// <summary>Provides access to configuration settings read from service discovery configuration file.</summary>
	public static class ServiceDiscoveryConfigurationSettingsProvider
	{
		/// <summary>Provides configuration settings read from service discovery configuration file.</summary>
		/// <param name="serviceDiscoveryFileFullName">The full path and filename of the service discovery config file.</param>
		/// <returns>Returns a tuple containing configuration settings read from service discovery configuration file.</returns>
		public static (string Server, int Port) ProvideConfiguration(string serviceDiscoveryFileFullName)
			=> InternalProvideConfiguration(serviceDiscoveryFileFullName);

		/// <summary>Provides configuration settings read from service discovery configuration file.</summary>
		/// <param name="serviceDiscoveryPath">The full path of the folder which contains the service discovery config file.</param>
		/// <returns>Returns a tuple containing configuration settings read from service discovery configuration file.</returns>
		public static (string server, int port) ProvideConfigurationFromPath(string serviceDiscoveryPath)
		{
			// Checked here because Path.Combine would otherwise throw its own
			// ArgumentNullException naming its parameter rather than this one.
			if (serviceDiscoveryPath == null)
				throw new ArgumentNullException(nameof(serviceDiscoveryPath));

			// The file name is fixed; only the folder varies, so the file must be named
			// servicediscovery.xml exactly.
			return InternalProvideConfiguration(Path.Combine(serviceDiscoveryPath, "servicediscovery.xml"));
		}

		/// <summary>Provides configuration settings read from service discovery configuration file.</summary>
		/// <returns>Returns a tuple containing configuration settings read from service discovery configuration file.</returns>
		public static (string server, int port) ProvideConfigurationFromRegistry()
		{
			// The share comes from a UNC path and is turned into a media share so that its
			// FastPath, not the UNC path, is used to reach the file.
			var shareLocation = RegistryDeploymentShareLocationProvider.GetDeploymentShare();
			var mediaShare = MediaShare.FromUncPath(shareLocation);
			var sdPath = Path.Combine(mediaShare.FastPath, ServiceDiscoveryConfigGlobalInfo.ServiceDiscoveryXmlDeploymentShareSubPath, "servicediscovery.xml");

			return InternalProvideConfiguration(sdPath);
		}

		/// <summary>Provides configuration settings read from service discovery configuration file.</summary>
		/// <param name="serviceDiscoveryFileFullName">The full path and filename of the service discovery config file.</param>
		/// <returns>Returns a tuple containing configuration settings read from service discovery configuration file.</returns>
		private static (string server, int port) InternalProvideConfiguration(object serviceDiscoveryFileFullName)
		{
			// Checked up front so that a missing file surfaces as a ProvisioningException naming
			// the path, not as a lower-level IO exception from the reader.
			if (!File.Exists((string)serviceDiscoveryFileFullName))
				throw new ProvisioningException($"Unable to find service discovery file '{(string)serviceDiscoveryFileFullName}'.");

			// The argument is typed object but cast to string; passing anything other than a
			// string fails with an InvalidCastException here.
			using (XmlReader sdXml = XmlReader.Create((string)serviceDiscoveryFileFullName))
			{
				// The reads are strictly ordered: root serviceDiscovery, then server, then port. A
				// different element order, or an extra element before these, makes XmlReader throw
				// an XmlException, which is not wrapped.
				sdXml.ReadStartElement("serviceDiscovery");
				sdXml.ReadStartElement("server");
				// An empty server element yields an empty string, which is returned as is.
				string serverAddress 		= sdXml.ReadString();
				sdXml.ReadEndElement();           // server
				sdXml.ReadStartElement("port");
				string portString = sdXml.ReadString();
				sdXml.ReadEndElement();           // port
				sdXml.ReadEndElement();           // serviceDiscovery

				// The port is parsed only after the whole document has been read, so malformed XML
				// is reported before a bad port. A blank or non-numeric port such as "80a" throws
				// here; a negative number parses and is returned.
				if (!int.TryParse(portString, out var port))
					throw new ProvisioningException($"Cannot parse port from string value '{portString}'");

				return (serverAddress, port);
			}
		}
	}
}
