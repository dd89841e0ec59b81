using System;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.UserManagement;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The patient folder rule that the hidden PDATA path of the app services joins to the provisioned root, and the user lists of the V3 and V5 app services over the user and role data services on the SQLite database of
    /// <see cref="DataLayerSqliteTests"/>, as the server facades host them.
    /// </summary>
    [Collection("SQLite data layer")]
    public class AppServicesServerTests
    {
        [Theory]
        [InlineData("Evvovik.Api.AppServices.V3.UsersAndRoles.V3UsersAndRolesController")]
        [InlineData("Evvovik.Api.AppServices.V5.UsersAndRoles.V5UsersAndRolesController")]
        public void TheUserListLeavesInactiveUsersOutAndMapsOnlyKnownRoleNames(string controllerName)
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var repository = new NHibernateDataRepository(sessionFactory, LoggerService.GetInstance());
            var roles = new RoleDataService(repository);
            var users = new UserDataService(repository);
            var doctor = roles.GetUserRoleByName("Doctor") ?? roles.Save(new RoleDto { Guid = Guid.NewGuid(), RoleName = "Doctor", IsVisible = true });
            var other = roles.Save(new RoleDto { Guid = Guid.NewGuid(), RoleName = "Janitor-" + Guid.NewGuid().ToString("N"), IsVisible = true });
            var active = users.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Ina", LastName = "Roth", IsActive = true, IsVisible = true, Roles = new[] { doctor, other } });
            var inactive = users.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Udo", LastName = "Roth", IsActive = false, IsVisible = true, Roles = new[] { doctor } });

            var type = typeof(Evvovik.Api.AppServices.V3.Patients.PatientConverter).Assembly.GetType(controllerName, true);
            var controller = Activator.CreateInstance(type, users, roles);
            var listed = ((Array) type.GetMethod("GetUsers").Invoke(controller, null)).Cast<object>().ToList();

            var mine = listed.Single(it => (Guid) it.GetType().GetProperty("Guid").GetValue(it) == active.Guid);
            Assert.DoesNotContain(listed, it => (Guid) it.GetType().GetProperty("Guid").GetValue(it) == inactive.Guid);
            var mapped = ((Array) mine.GetType().GetProperty("Roles").GetValue(mine)).Cast<object>().Select(it => it.ToString());
            Assert.Equal(new[] { "Doctor", "Unknown" }, mapped.OrderBy(it => it));
            Assert.Contains("Unknown", ((Array) type.GetMethod("GetRoles").Invoke(controller, null)).Cast<object>().Select(it => it.ToString()));
        }

        [Fact]
        public void APatientFolderGroupsAHundredPatientsAndAStoredMediaPathStays()
        {
            Assert.Equal(@"P_0123\P_012345", new PatientDto { Key = 12345 }.GetPatientPath());
            Assert.Equal(@"P_0000\P_000007", new PatientDto { Key = 7 }.GetPatientPath());
            Assert.Equal(@"x:\kept.tif", new MediaBaseDto { FilePath = @"x:\kept.tif" }.GetFilePath());
        }
    }
}
