/*
 * Turns types into assembly and type names for serialized JSON and back, and returns a type only
 * when the server-side binder allows it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace VelnoLin.Api.NotificationService.V1.Client
{
	public class JsonBinder : SerializationBinder
	{
		public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
		{
			assemblyName = serializedType.Assembly.FullName;
			typeName = serializedType.FullName;
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			// Rejoins the names that BindToName wrote into an assembly-qualified name for a normal
			// lookup.
			var resolvedTypeName = $"{typeName}, {assemblyName}";
			var targetType = Type.GetType(resolvedTypeName);
			if (targetType == null)
			{
				// Matches already loaded assemblies by simple name alone, so a differing version
				// still binds; the first match wins.
				targetType = Type.GetType(resolvedTypeName, (assembly) => AppDomain.CurrentDomain.GetAssemblies()
						.FirstOrDefault(reflectedAssembly => reflectedAssembly.GetName().Name == assembly.Name),
					(assembly, requestedTypeName, caseSensitive) => assembly.GetType(requestedTypeName));
			}
			// The same types as the notification service's binder takes.
			return Services.NotificationService.Server.JsonBinder.IsAllowed(targetType) ? targetType : null;
		}
	}
}
