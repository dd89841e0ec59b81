using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace VelnoLin.Api.NotificationService.V1.Client
{
	public class JsonBinder : SerializationBinder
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
			var resolvedTypeName = $"{typeName}, {assemblyName}";
			var targetType = Type.GetType(resolvedTypeName);
			if (targetType == null)
			{
				targetType = Type.GetType(resolvedTypeName, (assembly) => AppDomain.CurrentDomain.GetAssemblies()
						.FirstOrDefault(reflectedAssembly => reflectedAssembly.GetName().Name == assembly.Name),
					(assembly, requestedTypeName, caseSensitive) => assembly.GetType(requestedTypeName));
			}
			return IsAllowed(targetType) ? targetType : null;
		}

		// Notifications are types of the application and its plug-ins; of the framework's types only value types, strings
		// and the generic collections and arrays that hold them travel, so a message cannot name any other framework type.
		private static bool IsAllowed(Type type)
		{
			if (type == null) return false;
			if (type.IsArray) return IsAllowed(type.GetElementType());
			if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed)) return false;
			var publicKeyToken = string.Concat((type.Assembly.GetName().GetPublicKeyToken() ?? new byte[0]).Select(tokenByte => tokenByte.ToString("x2")));
			return !FrameworkPublicKeyTokens.Contains(publicKeyToken) || type.IsValueType || type == typeof(string)
				|| type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Collections.ObjectModel";
		}
	}
}
