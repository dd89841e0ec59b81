/*
 * Shared identifiers for the test data: fixed package, tenant and version strings, plus fixed
 * Guids for the package and for each version step. The job items in the test packages take
 * PackageId, Package, Tenant, VersionIdCurrent and CurrentDbschemaVersion from here. The SQL
 * Server repository package loads its client items by PackageId and VersionIdCurrent.
 */
using System;

namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment
{
    internal static class Constants
    {
        /// <summary>
        /// CurrentDbschemaVersion, not CurrentVersion, fills the Version field of the compact job
        /// items.
        /// </summary>
        public const string
            Package = "Unittest Package",
            Tenant = "Unittest Tenant",
            CurrentVersion = "4.3.1",
            CurrentDbschemaVersion = "5.8";

        /// <summary>
        /// Guid.Parse ignores letter case, so the mixed upper and lower case spellings below parse
        /// the same way. A malformed string would throw while the class is being initialised.
        /// </summary>
        public static readonly Guid
            PackageId = Guid.Parse("F93CA92F-7C0B-4DA6-8327-CAD1A7F80EA6"),
            VersionId400 = Guid.Parse("15244C5D-D9ED-40A3-A313-4337FBD0F2D9"),
            VersionId410 = Guid.Parse("ae03dabd-98c1-42a4-b466-189d1ff08b7e"),
            VersionId411 = Guid.Parse("8417FEC9-34D2-4097-9669-21D04589AB04"),
            VersionId412 = Guid.Parse("22F44E51-9AE4-4B6F-906C-CCBB03264140"),
            VersionId413 = Guid.Parse("413f079d-82cf-42fe-adf0-eee4e98b7413"),
            VersionId414 = Guid.Parse("4143a6c8-161f-4de7-9743-2e7a67c8f414"),
            VersionId420 = Guid.Parse("42055a73-77fb-4a4b-a6ea-53d35c251420"),
            VersionId421 = Guid.Parse("4217d2b8-2a17-4365-9fa0-5549102ab421"),
            VersionId430 = Guid.Parse("430e1156-6996-42d9-af5f-a0acb11ab430"),
            VersionIdCurrent = Guid.Parse("431c72a8-42bc-4369-b4d6-39ccb9a9f431");
    }
}
