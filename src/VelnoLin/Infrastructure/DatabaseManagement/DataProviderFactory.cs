/*
 * Picks the data provider for a database descriptor. For SQL Server the compatibility level id
 * selects which query helper, and for one id which provider class, is built. Any unlisted id gets
 * the default helper. SQL Server Compact ignores the id, and any other database system throws.
 */
using System;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
  internal static class DataProviderFactory
  {
    #region Compatibility Level Version IDs

    /// <summary>
    /// Fixed identifiers that Create compares with compatibilityLevelId by value; their text is
    /// only used for matching.
    /// </summary>
    private static readonly Guid VersionId400 = new Guid("15244C5D-D9ED-40A3-A313-4337FBD0F2D9");
    private static readonly Guid VersionId410 = new Guid("ae03dabd-98c1-42a4-b466-189d1ff08b7e");
    private static readonly Guid VersionId411 = new Guid("8417FEC9-34D2-4097-9669-21D04589AB04");
    private static readonly Guid VersionId412 = new Guid("22F44E51-9AE4-4B6F-906C-CCBB03264140");
    private static readonly Guid VersionId413 = new Guid("413f079d-82cf-42fe-adf0-eee4e98b7413");
    private static readonly Guid VersionId414 = new Guid("4143a6c8-161f-4de7-9743-2e7a67c8f414");
    private static readonly Guid VersionId420 = new Guid("42055a73-77fb-4a4b-a6ea-53d35c251420");
    private static readonly Guid VersionId421 = new Guid("4217d2b8-2a17-4365-9fa0-5549102ab421");
    private static readonly Guid VersionId430 = new Guid("430e1156-6996-42d9-af5f-a0acb11ab430");

    #endregion

    public static IDataProvider Create(DatabaseDescriptor databaseDescriptor, Guid compatibilityLevelId)
    {
      // Checked before the switch, since DatabaseSystem is read from it straight away.
      Assertion.NotNull(databaseDescriptor, () => databaseDescriptor);

      switch (databaseDescriptor.DatabaseSystem)
      {
        case DatabaseSystemName.SqlServer:
          // This level alone gets a different provider class, not just a different query helper.
          if (compatibilityLevelId == VersionId400)
          {
            return new SqlServerDataProvider50(new SqlServerQueryHelper50());
          }
          else if (compatibilityLevelId == VersionId410)
          {
            return new SqlServerDataProvider(new SqlServerQueryHelper51());
          }
          else if (compatibilityLevelId == VersionId411)
          {
            return new SqlServerDataProvider(new SqlServerQueryHelper52());
          }
          else if (compatibilityLevelId == VersionId412)
          {
            return new SqlServerDataProvider(new SqlServerQueryHelper53());
          }
          else if (new[] {VersionId413, VersionId414, VersionId420, VersionId421}.Contains(compatibilityLevelId))
          {
            return new SqlServerDataProvider(new SqlServerQueryHelper54_56());
          }
          else
          {
            // Any other id, including ones not declared above, falls back to the default helper.
            return new SqlServerDataProvider(new SqlServerQueryHelper());
          }
        case DatabaseSystemName.SqlServerCe:
          // The compatibility level has no effect for Compact databases; there is one provider
          // setup.
          return new CompactDataProvider(new CompactQueryHelper());
        default:
          // Unlike the providers, which report errors through out messages, an unsupported system
          // throws here, and the message includes both the system name and the level id.
          throw new InvalidOperationException(
            String.Format("Unexpected database system name: '{0}'. Target version: '{1}'.",
              databaseDescriptor.DatabaseSystem, compatibilityLevelId));
      }
    }
  }
}
