/*
 * Builds an immutable name space description from a name and a non-empty set of table definitions.
 * The constructor first materializes the tables, then checks that no target type has two
 * definitions sharing a metadata type, and only then assigns the properties.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace VelnoLin.Business.Model.ExternalMetaData.SchemaDefinition
{
   /// <summary>
   /// Supplies table definitions for a given name space
   /// </summary>
   public struct NamespaceDefinition
   {
      public NamespaceDefinition(string name, IEnumerable<TableDefinition> tables)
      {
         Assertion.NotNull(name, () => name);
         Assertion.NotNull(tables, () => tables);

         // The sequence is materialized once so that the checks and the stored value all use the
         // same elements.
         var tableArray = tables.ToArray();
         Assertion.IsTrue(tableArray.Length != 0, "tables may not be zero.");
         // For example, two definitions with the same TargetType and MetadataType fail the
         // assertion, but the same MetadataType is allowed under different TargetTypes.
         foreach (var tableDefinitions in tableArray.GroupBy(tableDefinition => tableDefinition.TargetType))
         {
            Assertion.IsTrue(tableDefinitions
                  .GroupBy(tableDefinition => tableDefinition.MetadataType)
                 .All(tableDefinitions => tableDefinitions.Count() == 1),
              $"The target type {tableDefinitions.Key} has duplicate metadata definitions");
         }

         Name = name;
         Tables = tableArray;
      }

      /// <summary>
      /// Name of the name space
      /// </summary>
      public string Name { get; }

      /// <summary>
      /// Table definitions for the name space
      /// </summary>
      public IEnumerable<TableDefinition> Tables { get; }
   }
}
