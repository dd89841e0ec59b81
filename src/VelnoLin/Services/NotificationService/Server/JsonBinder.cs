using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System;

namespace VelnoLin.Services.NotificationService.Server
{
	internal class JsonBinder : SerializationBinder
	{
		// Public key tokens of the .NET Framework's assemblies (mscorlib and System, the Microsoft key, the WPF key).
		private static readonly string[] FrameworkPublicKeyTokens = { "b77a5c561934e089", "b03f5f7f11d50a3a", "31bf3856ad364e35" };

		public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
		{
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

			return IsAllowed(typeToDeserialize) ? typeToDeserialize : null;
		}

		// Notifications are types of the application and its plug-ins; of the framework's types only value types, strings
		// and the generic collections and arrays that hold them travel, so a message cannot name any other framework type.
		internal static bool IsAllowed(Type type)
		{
			if (type == null) return false;
			if (type.IsArray) return IsAllowed(type.GetElementType());
			if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed)) return false;
			string publicKeyToken = string.Concat((type.Assembly.GetName().GetPublicKeyToken() ?? new byte[0]).Select(tokenByte => tokenByte.ToString("x2")));
			return !FrameworkPublicKeyTokens.Contains(publicKeyToken) || type.IsValueType || type == typeof(string)
				|| type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Collections.ObjectModel";
		}
	}
}
