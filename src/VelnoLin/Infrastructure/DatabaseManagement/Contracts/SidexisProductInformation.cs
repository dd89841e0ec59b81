/*
 * Fixed catalogue of product versions, each pairing a version id with a product version and the
 * database schema version it needs, plus fixed package and tenant identifiers.
 * Sidexis4ProductVersions lists the twelve entries in ascending version order.
 * DatabaseVersionMapping builds its lookup from that list, so an entry declared here but not
 * yielded there cannot be mapped.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class SidexisProductInformation
    {
        /// <summary>
        /// An iterator: every enumeration runs it again and yields the same static field values;
        /// nothing is cached.
        /// </summary>
        public static IEnumerable<SidexisProductVersion> Sidexis4ProductVersions
        {
            get
            {
                yield return Sidexis400;
                yield return Sidexis410;
                yield return Sidexis411;
                yield return Sidexis412;
                yield return Sidexis413;
                yield return Sidexis414;
                yield return Sidexis420;
                yield return Sidexis421;
                yield return Sidexis430;
                yield return Sidexis431;
                yield return Sidexis432;
                yield return Sidexis441;
            }
        }

        public static readonly Guid Sidexis4PackageId = new Guid("F93CA92F-7C0B-4DA6-8327-CAD1A7F80EA6");

        public static readonly string Sidexis4PackageName = "SIDEXIS 4";

        public static readonly Guid TenantId = new Guid("817bb19c-95cb-40f3-9501-b7baa1d35cc5");

        public static readonly string TenantName = "Default";

        /// <summary>
        /// Constructor arguments are version id, product version and schema version, in that order.
        /// </summary>
        public static readonly SidexisProductVersion Sidexis400 = new SidexisProductVersion(new Guid("15244C5D-D9ED-40A3-A313-4337FBD0F2D9"), new Version("4.0.0"), new Version("5.0"));
        
        public static readonly SidexisProductVersion Sidexis410 = new SidexisProductVersion(new Guid("ae03dabd-98c1-42a4-b466-189d1ff08b7e"), new Version("4.1.0"), new Version("5.1"));
        public static readonly SidexisProductVersion Sidexis411 = new SidexisProductVersion(new Guid("8417FEC9-34D2-4097-9669-21D04589AB04"), new Version("4.1.1"), new Version("5.2"));
        public static readonly SidexisProductVersion Sidexis412 = new SidexisProductVersion(new Guid("22F44E51-9AE4-4B6F-906C-CCBB03264140"), new Version("4.1.2"), new Version("5.3"));
        public static readonly SidexisProductVersion Sidexis413 = new SidexisProductVersion(new Guid("413f079d-82cf-42fe-adf0-eee4e98b7413"), new Version("4.1.3"), new Version("5.4"));
        public static readonly SidexisProductVersion Sidexis414 = new SidexisProductVersion(new Guid("4143a6c8-161f-4de7-9743-2e7a67c8f414"), new Version("4.1.4"), new Version("5.5"));

        public static readonly SidexisProductVersion Sidexis420 = new SidexisProductVersion(new Guid("42055a73-77fb-4a4b-a6ea-53d35c251420"), new Version("4.2.0"), new Version("5.6"));
        public static readonly SidexisProductVersion Sidexis421 = new SidexisProductVersion(new Guid("4217d2b8-2a17-4365-9fa0-5549102ab421"), new Version("4.2.1"), new Version("5.7"));

        /// <summary>
        /// Shares schema version 5.7 with Sidexis421, so two ids map to the same schema version;
        /// only VersionId must be unique.
        /// </summary>
        public static readonly SidexisProductVersion Sidexis430 = new SidexisProductVersion(new Guid("430e1156-6996-42d9-af5f-a0acb11ab430"), new Version("4.3.0"), new Version("5.7"));
        public static readonly SidexisProductVersion Sidexis431 = new SidexisProductVersion(new Guid("431c72a8-42bc-4369-b4d6-39ccb9a9f431"), new Version("4.3.1"), new Version("5.8"));
        public static readonly SidexisProductVersion Sidexis432 = new SidexisProductVersion(new Guid("432a258f-1e39-4f73-858f-44834a69c432"), new Version("4.3.2"), new Version("5.9"));
        /// <summary>
        /// Version compares components as numbers, so schema version 5.10 is newer than 5.9, even
        /// though it sorts before it as text.
        /// </summary>
        public static readonly SidexisProductVersion Sidexis441 = new SidexisProductVersion(new Guid("441D2A31-AC22-4B0D-BD4D-C39F54BB0441"), new Version("4.4.1"), new Version("5.10"));
    }

    /// <summary>
    /// Immutable value pairing; default(SidexisProductVersion) has an empty Guid and null versions.
    /// </summary>
    public readonly struct SidexisProductVersion
    {
        public SidexisProductVersion(Guid versionId, Version version, Version dbVersion)
        {
            VersionId = versionId;
            Version = version;
            DbVersion = dbVersion;
        }

        public Guid VersionId { get; }

        public Version Version { get;  }

        public Version DbVersion { get;  }
    }
}
