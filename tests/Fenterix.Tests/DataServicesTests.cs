using System;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.OrderManagement;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.UserManagement;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Order;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The user, role and order data services over the NHibernate data repository on the SQLite database of
    /// <see cref="DataLayerSqliteTests"/>, as the data server joins them.
    /// </summary>
    [Collection("SQLite data layer")]
    public class DataServicesTests
    {
        private static NHibernateDataRepository Repository()
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            return new NHibernateDataRepository(sessionFactory, LoggerService.GetInstance());
        }

        [Fact]
        public void ARoleIsSavedAndFoundByItsNameAndABlankNameIsRefused()
        {
            var service = new RoleDataService(Repository());
            var name = "Hygienist-" + Guid.NewGuid().ToString("N");

            var saved = service.Save(new RoleDto { Guid = Guid.NewGuid(), RoleName = name, IsVisible = true });

            Assert.True(saved.Key > 0);
            Assert.Equal(saved.Guid, service.GetUserRoleByName(name).Guid);
            Assert.Null(service.GetUserRoleByName("no such role"));
            Assert.ThrowsAny<Exception>(() => service.GetUserRoleByName(""));
        }

        /// <summary>
        /// A key that no row has is a read error, asked for at once or asynchronously.
        /// </summary>
        [Fact]
        public void AKeyThatNoRowHasIsAReadErrorAlsoWhenAskedAsynchronously()
        {
            var service = new RoleDataService(Repository());

            Assert.Throws<FenterixReadException>(() => service.GetByKey(int.MaxValue));
            Assert.Throws<FenterixReadException>(() => service.GetByKeyAsync(int.MaxValue, default).GetAwaiter().GetResult());
        }

        [Fact]
        public void AUserIsFoundByNameAndOneWithoutLastNameAndRolesIsRefusedWithBothViolations()
        {
            var repository = Repository();
            var role = new RoleDataService(repository).Save(new RoleDto { Guid = Guid.NewGuid(), RoleName = "Assistant-" + Guid.NewGuid().ToString("N"), IsVisible = true });
            var service = new UserDataService(repository);
            var lastName = "Brandt-" + Guid.NewGuid().ToString("N");

            service.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Eva", LastName = lastName, IsActive = true, IsVisible = true, Roles = new[] { role } });

            Assert.Equal("Eva", service.GetUsersByName(null, lastName).Single().FirstName);
            Assert.Empty(service.GetUsersByName("Otto", lastName));
            var fault = Assert.Throws<FaultException<ValidationResult>>(() =>
                service.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Eva", LastName = " ", Roles = new RoleDto[0] }));
            Assert.Equal(new[] { nameof(UserDto.LastName), nameof(UserDto.Roles) }, fault.Detail.Violations);
        }

        [Fact]
        public void OpenOrdersOfAPatientLeaveOutOtherStatesOutdatedOrdersAndChildrenAndANewOrderStartsScheduled()
        {
            var (sessionFactory, _) = DataLayerSqliteTests.Database.Value;
            var receiver = new StandaloneNotificationReceiver();
            var service = new OrderDataService(Repository(), new NotificationManager(new NotificationRegistry(), receiver),
                new NotificationSendingManager(new StandaloneNotificationSender(receiver)), new OrderHelperDataService(new NHibernateDbQueryProvider(sessionFactory)),
                LoggerService.GetInstance());
            var patientId = new Random().Next(1000, int.MaxValue);
            OrderDto Save(OrderState state, int ageInDays, Guid? parent = null) => service.Save(new OrderDto
            {
                Guid = Guid.NewGuid(), PatientGuid = Guid.NewGuid(), PatientId = patientId, PatientLastName = "Kern", PatientSex = Sex.Male,
                PatientBirthDate = new DateTime(1970, 1, 1), State = state, ScanMode = ScanMode.dostandard,
                ExecutionMode = OrderExecutionMode.Manual, CreationTimeStamp = DateTime.Now.AddDays(-ageInDays), Parent = parent
            });
            var open = Save(OrderState.Scheduled, 0);
            // A new order starts as scheduled.
            Assert.Throws<FenterixInvalidOperationException>(() => Save(OrderState.Completed, 0));
            Save(OrderState.Scheduled, 30);
            Save(OrderState.Scheduled, 0, open.Guid);

            var orders = service.GetOrders(new OrderRequestInfo { PatientId = patientId, OrderStates = new[] { OrderState.Scheduled } }, 0, 0);

            Assert.Equal(open.Guid, orders.Single().Guid);
            Assert.Equal(3, service.GetOrders(new OrderRequestInfo { PatientId = patientId, OrderStates = new[] { OrderState.Scheduled }, IncludeOutdated = true, IncludeChildren = true }, 0, 0).Count);
            Assert.Empty(service.GetOrders(new OrderRequestInfo { PatientId = patientId, OrderStates = new[] { OrderState.Completed, OrderState.InProgress }, IncludeOutdated = true, IncludeChildren = true }, 0, 0));
        }
    }
}
