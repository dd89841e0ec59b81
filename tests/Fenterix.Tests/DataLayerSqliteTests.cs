using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FluentNHibernate.Cfg;
using NHibernate.Cfg;
using NHibernate.Linq;
using NHibernate.Tool.hbm2ddl;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.Management.NHibernate.Mappings;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Order;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The data layer on SQLite, as the server builds it: hibernate.cfg, the schema from the VelnoLin.Data.Management mappings run as a
    /// script through the SQLite database management, and NHibernateSessionFactory with the configuration unprotector.
    /// </summary>
    [Collection("SQLite data layer")]
    public class DataLayerSqliteTests
    {
        // NHibernateSessionFactory keeps one pooled SQLite connection for the process, so all tests share one database file.
        internal static readonly Lazy<(NHibernateSessionFactory SessionFactory, string Error)> Database = new Lazy<(NHibernateSessionFactory, string)>(CreateDatabase);

        internal static string ConfigFile { get; private set; }

        private static (NHibernateSessionFactory, string) CreateDatabase()
        {
            var folder = MediaLayerTests.RemovedWhenTheRunEnds(Path.Combine(Path.GetTempPath(), "fenterix-data-" + Guid.NewGuid().ToString("N")));
            Directory.CreateDirectory(folder);
            var config = DatabaseManagementTests.WriteHibernateConfig(Path.Combine(folder, "hibernate.cfg"),
                DatabaseDescriptorReaderWriter.SQLiteDriver, "NHibernate.Dialect.SQLiteDialect",
                "Data Source=" + Path.Combine(folder, "sidexis.db"));
            ConfigFile = config;

            // The schema that the SQLite database management gives a new database.
            var descriptor = new DatabaseDescriptorReaderWriter().Read(config);
            new CompactDatabaseManagement().CreateDatabase(descriptor, "SIDEXIS", out var error);

            var unprotector = new ConfigurationUnprotector(new DatabaseDescriptorReaderWriter(),
                new DatabaseDescriptorProtector(new DataEncryptor(TestCertificates.DataEncryption())));
            return (new NHibernateSessionFactory(config, unprotector), error);
        }

        [Fact]
        public void AUserWithItsRoleIsSavedAndReadBack()
        {
            var (sessionFactory, error) = Database.Value;
            Assert.Equal(string.Empty, error);
            var role = new RoleDto { Guid = Guid.NewGuid(), RoleName = "Dentist", IsVisible = true };
            var user = new UserDto { Guid = Guid.NewGuid(), FirstName = "Ada", LastName = "Kern", IsActive = true, IsVisible = true, Roles = new[] { role } };

            using (var session = sessionFactory.GetNewSession())
            using (var transaction = session.BeginTransaction())
            {
                session.Save(role);
                session.Save(user);
                transaction.Commit();
            }

            using (var session = sessionFactory.GetNewSession())
            {
                var stored = session.Query<UserDto>().Single(u => u.Guid == user.Guid);
                Assert.Equal(("Ada", "Kern", false), (stored.FirstName, stored.LastName, stored.IsDeleted));
                Assert.Equal("Dentist", stored.Roles.Single().RoleName);
                Assert.True(stored.Key > 0);
            }
            Assert.Equal("FenterixUser", sessionFactory.GetTableName(typeof(UserDto).FullName));
            Assert.True(sessionFactory.HasChildCollection(typeof(UserDto).FullName));
        }

        /// <summary>
        /// A relative Data Source, folders and all, names the file from the folder of the hibernate.cfg that holds it (as
        /// the Standalone client's and the preview generator's name the server program's database), not beside the library.
        /// </summary>
        [Fact]
        public void ARelativeDataSourceNamesTheFileFromTheFolderOfItsConfiguration()
        {
            var (sessionFactory, error) = Database.Value;
            Assert.Equal(string.Empty, error);
            var role = new RoleDto { Guid = Guid.NewGuid(), RoleName = "Assistant", IsVisible = true };
            using (var session = sessionFactory.GetNewSession())
            {
                session.Save(role);
                session.Flush();
            }
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(ConfigFile), "client")).FullName;
            var config = DatabaseManagementTests.WriteHibernateConfig(HibernateConfigurationLocator.Instance.GetDefaultConfigFilePath(folder),
                DatabaseDescriptorReaderWriter.SQLiteDriver, "NHibernate.Dialect.SQLiteDialect", "Data Source=../sidexis.db");

            using (var session = new NHibernateSessionFactory(config).GetNewSession())
            {
                Assert.Equal("Assistant", session.Query<RoleDto>().Single(r => r.Guid == role.Guid).RoleName);
            }
        }

        [Fact]
        public void AnOrderKeepsItsEnumsAsTextAndItsParentGuid()
        {
            var (sessionFactory, error) = Database.Value;
            Assert.Equal(string.Empty, error);
            var parent = Guid.NewGuid();
            var order = new OrderDto
            {
                Guid = Guid.NewGuid(), PatientGuid = Guid.NewGuid(), PatientId = 7, PatientLastName = "Kern", PatientSex = Sex.Female,
                PatientBirthDate = new DateTime(1980, 5, 1), State = OrderState.Accepted, ScanMode = ScanMode.dooem,
                ExecutionMode = OrderExecutionMode.AutoAccept, CreationTimeStamp = new DateTime(2024, 1, 2, 3, 4, 5), Parent = parent
            };

            using (var session = sessionFactory.GetNewSession())
            {
                session.Save(order);
                session.Flush();
            }

            using (var session = sessionFactory.GetNewSession())
            {
                var stored = session.Query<OrderDto>().Single(o => o.Guid == order.Guid);
                Assert.Equal((OrderState.Accepted, ScanMode.dooem, OrderExecutionMode.AutoAccept, Sex.Female, parent),
                    (stored.State, stored.ScanMode, stored.ExecutionMode.Value, stored.PatientSex, stored.Parent.Value));
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), stored.CreationTimeStamp);
                var connection = session.Connection;
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT OrderState FROM FenterixOrder WHERE OrderId = @key";
                    var key = command.CreateParameter();
                    key.ParameterName = "@key";
                    key.Value = stored.Key;
                    command.Parameters.Add(key);
                    Assert.Equal("Accepted", command.ExecuteScalar());
                }
            }
        }
    }
}
