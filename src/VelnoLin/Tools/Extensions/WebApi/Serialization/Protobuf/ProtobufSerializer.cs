using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf.Meta;

namespace VelnoLin.Tools.Extensions.WebApi.Serialization.Protobuf
{
    /// <summary>
    /// Protocol buffers through protobuf-net, with the type model that the provider hands out. The data types carry no
    /// contract attributes: a runtime model learns each type before it is first written or read, with the same field
    /// numbers on every side (its public read-write properties in name order; derived types and the implementations of
    /// an interface as sub-types numbered from their names). A query list keeps its elements in private data members and
    /// an element's value is any object: query lists go as JSON, which their elements' own converter writes.
    /// </summary>
    public class ProtobufSerializer : ISerializer
    {
        private const int FirstSubTypeNumber = 1000;

        /// <summary>
        /// The types that each runtime model has learned. (Asking the model itself would make it add a type by its
        /// data contract attributes, whose members carry no field numbers.)
        /// </summary>
        private static readonly ConditionalWeakTable<RuntimeTypeModel, Learned> LearnedTypes = new ConditionalWeakTable<RuntimeTypeModel, Learned>();
        private readonly IProtobufTypeModelProvider _typeModelProvider;

        public ProtobufSerializer(IProtobufTypeModelProvider typeModelProvider)
        {
            _typeModelProvider = typeModelProvider ?? throw new ArgumentNullException(nameof(typeModelProvider));
        }

        public string ContentType => "application/x-protobuf";

        public void Serialize(Stream stream, object value, Type type)
        {
            if (value is Query.Contracts.IQueryList)
            {
                var json = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(value));
                stream.Write(json, 0, json.Length);
                return;
            }

            var model = _typeModelProvider.GetDefault();
            Learn(model, type);
            model.Serialize(stream, value);
        }

        public object Deserialize(Stream stream, Type type)
        {
            if (typeof(Query.Contracts.IQueryList).IsAssignableFrom(type))
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject(new StreamReader(stream, System.Text.Encoding.UTF8).ReadToEnd(), type);
            }

            var model = _typeModelProvider.GetDefault();
            Learn(model, type);
            return model.Deserialize(stream, null, type);
        }

        private static void Learn(TypeModel typeModel, Type type)
        {
            if (!(typeModel is RuntimeTypeModel model))
            {
                return;
            }

            var learned = LearnedTypes.GetOrCreateValue(model);
            lock (learned)
            {
                Learn(model, type, learned);
            }
        }

        private sealed class Learned
        {
            public readonly HashSet<Type> Seen = new HashSet<Type>();

            public readonly HashSet<Type> Defined = new HashSet<Type>();
        }

        private static void Learn(RuntimeTypeModel model, Type type, Learned learned)
        {
            type = System.Nullable.GetUnderlyingType(type) ?? type;
            if (!learned.Seen.Add(type) || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object) || type == typeof(byte[])
                || type == typeof(Guid) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(decimal) || typeof(Stream).IsAssignableFrom(type))
            {
                return;
            }

            if (type.IsArray)
            {
                Learn(model, type.GetElementType(), learned);
                return;
            }

            if (type.IsGenericType && typeof(System.Collections.IEnumerable).IsAssignableFrom(type))
            {
                foreach (var argument in type.GetGenericArguments())
                {
                    Learn(model, argument, learned);
                }

                return;
            }

            if (!type.IsClass && !type.IsInterface && !type.IsValueType)
            {
                return;
            }

            // The root of a hierarchy first, then every type that derives from (or implements) it.
            var root = type;
            while (root.BaseType != null && root.BaseType != typeof(object) && root.BaseType != typeof(ValueType))
            {
                root = root.BaseType;
            }

            AddHierarchy(model, root, learned);
        }

        private static void AddHierarchy(RuntimeTypeModel model, Type type, Learned learned)
        {
            if (!learned.Defined.Add(type))
            {
                return;
            }

            learned.Seen.Add(type);
            // A sub-type is in the model already: adding it to its base put it there.
            var metaType = model.GetTypes().Cast<MetaType>().FirstOrDefault(known => known.Type == type) ?? model.Add(type, false);
            if (type.IsClass && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) == null)
            {
                metaType.UseConstructor = false;
            }

            var properties = type.IsInterface ? new PropertyInfo[0] : Members(type).ToArray();
            for (var i = 0; i < properties.Length; i++)
            {
                metaType.AddField(i + 1, properties[i].Name).AsReference = ByReference(properties[i].PropertyType);
            }

            foreach (var subType in SubTypes(type))
            {
                metaType.AddSubType(FirstSubTypeNumber + (StableHash(subType.FullName) & 0xFFFFF), subType);
                AddHierarchy(model, subType, learned);
            }

            foreach (var property in properties)
            {
                Learn(model, property.PropertyType, learned);
            }
        }

        private static IEnumerable<PropertyInfo> Members(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null
                    && !p.IsDefined(typeof(IgnoreDataMemberAttribute), true) && !p.IsDefined(typeof(XmlIgnoreAttribute), true)
                    && p.PropertyType != typeof(object) && !typeof(Delegate).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(Type))
                .OrderBy(p => p.Name, StringComparer.Ordinal);

        /// <summary>
        /// Whether the type (a collection's: its items) goes by reference, as its data contract or its base's says
        /// (DtoBase's): an object held twice, or held back by what it holds, comes back as one object.
        /// </summary>
        private static bool ByReference(Type type)
        {
            type = type.IsArray ? type.GetElementType() : type.IsGenericType && typeof(System.Collections.IEnumerable).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : type;
            for (; type != null; type = type.BaseType)
            {
                if (type.GetCustomAttribute<DataContractAttribute>(false)?.IsReference == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The types of the type's own assembly that derive from it directly, or that implement it (an interface).
        /// </summary>
        private static IEnumerable<Type> SubTypes(Type type)
        {
            Type[] types;
            try
            {
                types = type.Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                types = exception.Types.Where(t => t != null).ToArray();
            }

            return types.Where(t => t.IsClass && !t.IsGenericTypeDefinition
                    && (type.IsInterface ? t.GetInterfaces().Contains(type) && (t.BaseType == null || !t.BaseType.GetInterfaces().Contains(type)) : t.BaseType == type))
                .OrderBy(t => t.FullName, StringComparer.Ordinal);
        }

        private static int StableHash(string text)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var character in text)
                {
                    hash = (hash ^ character) * 16777619;
                }

                return hash;
            }
        }
    }
}
