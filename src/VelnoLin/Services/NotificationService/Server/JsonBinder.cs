/*
 * Maps types to and from the assembly and type names that Json.NET writes into payloads, using
 * full names on both sides. BindToType first tries Type.GetType. When that returns null, it
 * searches the assemblies already loaded into the current app domain by simple name.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System;

namespace VelnoLin.Services.NotificationService.Server
{
	internal class JsonBinder : SerializationBinder
	{
		public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
		{
			// Assembly.FullName includes version, culture and public key token.
			assemblyName = serializedType.Assembly.FullName;
			typeName = serializedType.FullName;
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			string resolvedTypeName = $"{typeName}, {assemblyName}";

			// This should happen for assemblies that are part of the application.
			Type typeToDeserialize = Type.GetType(resolvedTypeName);
			if (typeToDeserialize == null)
			{
				// This will happen for assemblies that aren't explicitly referenced inside the application, eg. VelnoLin and custom referenced notifications.
				typeToDeserialize = Type.GetType(resolvedTypeName,
					assembly => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(reflectedAssembly => reflectedAssembly.GetName().Name == assembly.Name),
					(assembly, requestedTypeName, caseSensitive) => assembly.GetType(requestedTypeName));
			}

			// Null when neither lookup finds the type. The fallback takes the first loaded
			// assembly whose simple name matches, so a loaded assembly of another version still
			// resolves.
			return typeToDeserialize;
		}
	}
}
