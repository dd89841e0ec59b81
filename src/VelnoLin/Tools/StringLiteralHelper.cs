using System;
using System.Collections.Generic;
using System.Reflection;

namespace VelnoLin.Tools
{
    public static class StringLiteralHelper
    {
        public static string[] GetAllStringLiterals<T>(Func<FieldInfo, bool> filter = null)
        {
            return GetStringLiterals(typeof(T), filter);
        }

        public static string[] GetStringLiterals(Type type, Func<FieldInfo, bool> filter = null)
        {
            var output = new List<string>();
            // FlattenHierarchy adds public static fields inherited from base types.
            var fields = type.GetFields(BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public);

            foreach (FieldInfo field in fields)
                if (field.IsLiteral && !field.IsInitOnly && field.FieldType == typeof(string))
                {
                    var value = (string) field.GetValue(null);
                    // Each distinct value appears once.
                    if (!output.Contains(value))
                        if (filter == null || filter(field))
                            output.Add(value);
                }

            return output.ToArray();
        }
    }
}
