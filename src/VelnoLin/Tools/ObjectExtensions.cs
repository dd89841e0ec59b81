using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;

/// <summary>
/// Contains methods to extend the functionality of objects.
/// </summary>
public static class ObjectExtensions
{
    /// <summary>
    /// Creates a deep copy of an object.
    /// </summary>
    public static object DeepClone(object obj)
    {
        // Every object in the graph must be marked serializable, or BinaryFormatter throws a
        // SerializationException.
        using (var ms = new MemoryStream())
        {
            var bf = new BinaryFormatter();

            bf.Serialize(ms, obj);
            // The stream must be rewound before reading back; otherwise Deserialize starts at the
            // end and finds no data.
            ms.Position = 0;

            return bf.Deserialize(ms);
        }
    }

    /// <summary>
    /// Determines whether the <see cref="object"/> is null.
    /// </summary>
    [DebuggerNonUserCode]
    [Obsolete("Unnecessary performance hit, use == null instead.")]
    public static bool IsNull(this object objectValue)
    {
        return objectValue == null;
    }

    /// <summary>
    /// Determines whether the <see cref="object"/> is not null.
    /// </summary>
    [Obsolete("Unnecessary performance hit, use != null instead.")]
    [DebuggerNonUserCode]
    public static bool IsNotNull(this object objectValue)
    {
        return objectValue != null;
    }

    /// <summary>
    /// Attempts a safe cast to the specified <see cref="object"/> type.
    /// Returns null if the type is not the requested type or is null.
    /// </summary>
    /// <typeparam name="T">The type of <see cref="object"/> to return.</typeparam>
    [DebuggerNonUserCode]
    [Obsolete("Misleading method name, use 'as T' instead.")]
    public static T SafeCast<T>(this object objectValue) where T : class
    {
        return objectValue as T;
    }

    /// <summary>
    /// Attempts a safe cast to the specified <see cref="object"/> type.
    /// Returns null if the type is not the requested type or is null.
    /// </summary>
    /// <typeparam name="TObject">The type of <see cref="object"/> to return.</typeparam>
    [DebuggerNonUserCode]
    [Obsolete(".As obfuscates possible null references, use '.Cast<T>', 'as T' or '.InvokeIfTypeIs<T>' instead.")]
    public static TObject As<TObject>(this object objectValue) where TObject : class
    {
        return objectValue as TObject;
    }

    /// <summary>
    /// Attempts to cast the give instance to a the desired type.
    /// </summary>
    [DebuggerNonUserCode]
    public static TObject Cast<TObject>(this object objectValue) where TObject : class
    {
        // A type mismatch throws InvalidCastException, while a null source returns null.
        return (TObject)objectValue;
    }

    /// <summary>
    /// Attempts to return the value instance. 
    /// Provides a default value if the value is null.
    /// Protects against null reference exeptions.
    /// </summary>
    [DebuggerNonUserCode]
    public static TValue GetValueOrDefault<TOwner, TValue>(this TOwner owner, Func<TOwner, TValue> valueSelection, TValue defaultValue = default(TValue))
        where TOwner : class
    {
        try
        {
            // The catch swallows any exception from the selector, including a null selector, and
            // returns the default. A selector that yields null also falls back to the default
            // through the overload below.
            return owner == null ? defaultValue : valueSelection(owner).GetValueOrDefault(defaultValue);
        }
        catch (Exception)
        {

            return defaultValue;
        }
    }

    /// <summary>
    /// Attempts to return the value instance.
    /// Provides a default value if the value is null.
    /// Protects against null reference exeptions.
    /// </summary>
    [DebuggerNonUserCode]
    public static TValue GetValueOrDefault<TValue>(this TValue value, TValue defaultValue = default(TValue))
    {
        // For non-nullable value types this comparison is always false, so the value is returned
        // as is. For example, 0 with a default of 5 returns 0.
        return value == null ? defaultValue : value;
    }

    /// <summary>
    /// Attempts to invoke the given action delegate. 
    /// Protects against null reference exceptions.
    /// </summary>
    [DebuggerNonUserCode]
    public static void InvokeOnInstanceIfNotNull<TInstance>(this TInstance instance, Action<TInstance> action) where TInstance : class
    {
        if (instance != null)
        {
            action.InvokeIfNotNull(instance);
        }
    }

    /// <summary>
    /// Attempts to invoke the given action function if the source instance is not null. 
    /// Returns the function return value if not null otherwise the default result.
    /// Protects against null reference exceptions.
    /// </summary>
    [DebuggerNonUserCode]
    public static TResult InvokeOnInstanceIfNotNull<TInstance, TResult>(this TInstance instance, Func<TInstance, TResult> function) where TInstance : class
    {
        // The default result is produced lazily and only when the instance is null.
        return instance.InvokeOnInstanceIfNotNull(function, () => default(TResult));
    }

    /// <summary>
    /// Attempts to invoke the given action function if the source instance is not null. 
    /// Returns the function return value if not null otherwise the default result.
    /// Protects against null reference exceptions.
    /// </summary>
    [DebuggerNonUserCode]
    public static TResult InvokeOnInstanceIfNotNull<TInstance, TResult>(this TInstance instance, Func<TInstance, TResult> function, Func<TResult> defaultFunc) where TInstance : class
    {
        // defaultFunc runs only for a null instance. If it is itself null at that point, the call
        // throws.
        return instance.IsNull() ? defaultFunc() : function.InvokeIfNotNull(instance);
    }

    /// <summary>
    /// Invokes the action if the instance is of the target type.
    /// </summary>
    [DebuggerNonUserCode]
    public static void InvokeIfTypeIs<TTargetType>(this object instance, Action<TTargetType> action) where TTargetType : class
    {
        // A null instance and an instance of another type both end up as null here. The class
        // constraint keeps value types out.
        TTargetType targetInstance = instance.As<TTargetType>();

        if (targetInstance.IsNotNull() && action.IsNotNull())
        {
            action(targetInstance);
        }
    }

    /// <summary>
    /// Invokes the function if the instance is of the target type.
    /// Returns default value if instance is not target type.
    /// </summary>
    [DebuggerNonUserCode]
    public static TResult InvokeIfTypeIs<TTargetType, TResult>(this object instance, Func<TTargetType, TResult> function) where TTargetType : class
    {
        return instance.InvokeIfTypeIs(function, () => default(TResult));
    }

    /// <summary>
    /// Invokes the function if the instance is of the target type.
    /// Returns default value if instance is not target type.
    /// </summary>
    [DebuggerNonUserCode]
    public static TResult InvokeIfTypeIs<TTargetType, TResult>(this object instance, Func<TTargetType, TResult> function, Func<TResult> defaultFunc) where TTargetType : class
    {
        TTargetType targetInstance = instance.As<TTargetType>();

        if (targetInstance.IsNotNull() && function.IsNotNull())
        {
            return function(targetInstance);
        }

        // The default is used both on a type mismatch and when the function is null.
        return defaultFunc();
    }

    /// <summary>
    /// Wraps the specified type into an array with one value.
    /// </summary>
    [Obsolete("Misleading method name, use .AsArray<T> instead.")]
    [DebuggerNonUserCode]
    public static T[] Wrap<T>(this T t)
    {
        // A null argument gives a one-element array holding null, not an empty array.
        return new[] { t };
    }

    /// <summary>
    /// Wraps the specified type into an array with one value.
    /// </summary>
    [DebuggerNonUserCode]
    public static T[] AsArray<T>(this T t)
    {
        // A null argument gives a one-element array holding null, not an empty array.
        return new[] { t };
    }

    /// <summary>
    /// Wraps the specified type into a list of one value.
    /// </summary>
    [DebuggerNonUserCode]
    public static List<T> AsList<T>(this T t)
    {
        // A null argument gives a one-element list holding null, not an empty list.
        return new List<T> { t };
    }

    /// <summary>
    /// The object as text for a log: values of simple types as they are, collections as their
    /// items, other objects as their type name with their public properties, down to
    /// <paramref name="depth"/> levels.
    /// </summary>
    public static string Print(this object objectValue, int depth)
    {
        if (objectValue == null)
            return "null";

        var type = objectValue.GetType();
        if (objectValue is string || type.IsPrimitive || type.IsEnum || objectValue is decimal || objectValue is DateTime || objectValue is Guid || objectValue is TimeSpan)
            return objectValue.ToString();

        if (depth <= 0)
            return type.Name;

        if (objectValue is System.Collections.IEnumerable items)
            return "[" + string.Join(", ", Enumerable.Cast<object>(items).Select(item => item.Print(depth - 1))) + "]";

        var properties = type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
            .Where(property => property.CanRead && property.GetIndexParameters().Length == 0)
            .Select(property =>
            {
                string value;
                try
                {
                    value = property.GetValue(objectValue).Print(depth - 1);
                }
                catch (Exception exception)
                {
                    value = "<" + (exception.InnerException ?? exception).GetType().Name + ">";
                }

                return property.Name + " = " + value;
            });

        return type.Name + " { " + string.Join(", ", properties) + " }";
    }
}
