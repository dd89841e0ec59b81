/*
 * Gives an internal read-only view of a class map. It holds a constructor function that builds an
 * object from a MetaObject, an identification, plain and list property mappings, and two sets of
 * custom actions. One set takes the object and then the MetaObject, and the other takes them in
 * the opposite order. A flag marks the default migration map.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.TypeMapping
{
    internal interface IGenericClassMap
    {
        Func<MetaObject, object> CtorFunction { get; set; }
        MapIdentification MapIdentification { get; }
        IEnumerable<PropertyOrFieldMapping> Properties { get; }
        IEnumerable<PropertyListMapping> ListProperties { get; }
        IEnumerable<Action<Object, MetaObject>> FromActions { get; }
        IEnumerable<Action<MetaObject, Object>> ToActions { get; }
        bool IsDefaultMigrationMap { get; }
    }
}
