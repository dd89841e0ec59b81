using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using VelnoLin.Business.Model.Locking;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.PatientManagement.PatientList;
using VelnoLin.Business.UserManagement;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.OrderManagement;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.UserManagement;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.ReadWriteLockService;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The patient, order and user business layer as the essential and standalone server configurations join it, on the
    /// SQLite database of <see cref="DataLayerSqliteTests"/>: the managers over the data services, the patient storage
    /// service, the NHibernate query provider and manipulator, the locker over the read-write lock service.
    /// </summary>
    [Collection("SQLite data layer")]
    public class PatientLayerTests
    {
        private readonly FenterixEventAggregator _eventAggregator = new FenterixEventAggregator();
        private readonly UserManager _userManager;
        private readonly IUserDataService _userDataService;
        private readonly IRoleDataService _roleDataService;
        private readonly IPatientManager _patientManager;
        private readonly MediaBaseDescriptorManager _descriptorManager;
        private readonly IOrderManager _orderManager;
        private readonly PatientRegistrationManager _registrationManager;
        private readonly IPatientListDataProvider _patientList;

        public PatientLayerTests()
        {
            var (torreTix, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var logger = LoggerService.GetInstance();
            var receiver = new StandaloneNotificationReceiver();
            var notificationManager = new NotificationManager(new NotificationRegistry(), receiver);
            var sendingManager = new NotificationSendingManager(new StandaloneNotificationSender(receiver));
            var repository = new NHibernateDataRepository(torreTix, logger);
            var queryProvider = new NHibernateDbQueryProvider(torreTix);

            var container = new FenterixContainer(new UnityContainer());
            _userDataService = new UserDataService(repository);
            _roleDataService = new RoleDataService(repository);
            _userManager = new UserManager(container, _userDataService, _roleDataService, _eventAggregator, new CachingHelper<Array>(), notificationManager);
            container.Register<IUserModel, UserModel>();
            container.Fluent(configuration => configuration.RegisterSingletonInstance(_userManager).SetRole<IUserManager>());

            var lockService = LockServerParticipantsFactory.CreateLockService(logger, notificationManager, sendingManager);
            var locker = new Locker(LockClientParticipantsFactory.CreateLockManager(lockService, logger, notificationManager, new NotificationReceivingManager(receiver)),
                lockService, logger, _eventAggregator);
            locker.Initialize("PatientLayerTests");

            var storageService = new PatientStorageService(null, queryProvider, new NHibernateDbEntityScopedManipulator(logger, torreTix), null, sendingManager, null);
            PatientManager patientManager = null;
            patientManager = new PatientManager(logger, _eventAggregator, new PatientCompactDataService(queryProvider), storageService,
                new PatientModelFactory(() => patientManager, _userManager), new PatientLegacyModelFactory(() => patientManager, _userManager), _userManager,
                new MediaQueryDataService(repository), new MediaBaseDataService(queryProvider, repository, sendingManager, _eventAggregator),
                new MediaSessionDataService(repository, queryProvider), locker);
            _patientManager = patientManager;
            _patientList = new PatientListDataProvider(new PatientCompactDataService(queryProvider), new PatientModelFactory(() => patientManager, _userManager), _eventAggregator);
            _registrationManager = new PatientRegistrationManager(patientManager, locker, new StandardPatientClosable(), _eventAggregator);

            var mediaBaseDataService = new MediaBaseDataService(queryProvider, repository, sendingManager, _eventAggregator);
            _descriptorManager = new MediaBaseDescriptorManager(new MediaBaseDescriptorDataService(repository, notificationManager, sendingManager),
                null, logger);
            _orderManager = new OrderManager(_descriptorManager, _userManager, new OrderDataService(repository, notificationManager, sendingManager,
                new OrderHelperDataService(queryProvider), logger), mediaBaseDataService, logger);
        }

        private async Task<IPatientModel> CreatePatientAsync(string lastName)
        {
            var editModel = _patientManager.GetEditModel(null);
            editModel.FirstName.Set("Greta");
            editModel.LastName.Set(lastName);
            editModel.BirthDate.Set(new DateTime(1981, 5, 17));
            editModel.Gender.Set(Sex.Female);
            return await _patientManager.CreateOrUpdateAsync(editModel);
        }

        [Fact]
        public async Task APatientIsCreatedFoundChangedDeletedAndRestoredThroughThePatientManagerAndTheStorageService()
        {
            var cardId = "K-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var editModel = _patientManager.GetEditModel(null);
            editModel.FirstName.Set("Greta");
            editModel.LastName.Set("Lindqvist");
            editModel.BirthDate.Set(new DateTime(1981, 5, 17));
            editModel.CardId.Set(cardId);
            editModel.Gender.Set(Sex.Female);

            var created = await _patientManager.CreateOrUpdateAsync(editModel);

            var found = await _patientManager.TryGetPatientByCardIdAsync(cardId, false);
            Assert.Equal((created.Guid, "Greta", "Lindqvist", Sex.Female, cardId), (found.Guid, found.FirstName, found.LastName, found.Sex, found.InternalCardId));
            Assert.True(found.Key > 0);

            var change = _patientManager.GetEditModel(found);
            change.LastName.Set("Lindqvist-Berg");
            await _patientManager.CreateOrUpdateAsync(change);
            Assert.Equal("Lindqvist-Berg", (await _patientManager.TryGetPatientAsync(created.Guid, false)).LastName);

            var deleted = await _patientManager.DeletePatientAsync(found);
            Assert.True(deleted.IsDeleted);
            Assert.Null(await _patientManager.TryGetPatientAsync(created.Guid, false));
            Assert.True((await _patientManager.TryGetPatientAsync(created.Guid, true)).IsDeleted);

            var restored = await _patientManager.UndeletePatientAsync(deleted);
            Assert.False(restored.IsDeleted);
        }

        [Fact]
        public async Task ThePatientListSearchesFiltersSortsAndPagesThePatientsThroughTheCompactDataService()
        {
            var tag = "Listed" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var b = await CreatePatientAsync(tag + "B");
            var c = await CreatePatientAsync(tag + "C");
            var a = await CreatePatientAsync(tag + "A");
            await _patientManager.DeletePatientAsync(await CreatePatientAsync(tag + "D"));

            _patientList.FilterInfo = _patientList.ParseSearchText(tag, null, false);
            Assert.Equal(3, await _patientList.GetCountAsync());
            Assert.Equal(new[] { tag + "B", tag + "C" }, (await _patientList.GetRangeAsync(1, 2)).Select(patient => patient.LastName));
            Assert.Equal(("L", 3), (await _patientList.GetSliderDataAsync()).Select(group => (group.GroupKey, group.GroupCount)).Single());
            Assert.True(_patientList.IsPartOfView(a));

            _patientList.SortInfo = new SortInfo("LastName", ListSortDirection.Descending);
            Assert.Equal(c.Guid, (await _patientList.GetItemByIndexAsync(0)).Guid);
            Assert.Equal(2, await _patientList.GetIndexOfItemAsync(a));
            var onlyB = new AndQueryList();
            onlyB.AddQueryEntry("LastName", tag + "B");
            Assert.Equal(new[] { b.Guid }, (await _patientList.FindItemsByQueryInViewAsync(onlyB)).Select(patient => patient.Guid));

            _patientList.FilterInfo = _patientList.ParseSearchText(tag + "C, Gre", null, false);
            Assert.Equal(new[] { c.Guid }, (await _patientList.GetRangeAsync(0, 10)).Select(patient => patient.Guid));
            _patientList.FilterInfo = _patientList.ParseSearchText(tag, null, true);
            Assert.Equal(new[] { tag + "D" }, (await _patientList.GetRangeAsync(0, 10)).Select(patient => patient.LastName));
        }

        [Fact]
        public async Task ThePatientListTakesAPatientCreatedWhileItIsShownIntoItsCountAndPagesInItsSortOrder()
        {
            var tag = "Shown" + Guid.NewGuid().ToString("N").Substring(0, 8);
            await CreatePatientAsync(tag + "A");
            await CreatePatientAsync(tag + "C");
            _patientList.FilterInfo = _patientList.ParseSearchText(tag, null, false);
            Assert.Equal(2, await _patientList.GetCountAsync());
            Assert.Equal(2, (await _patientList.GetRangeAsync(0, 2)).Count());

            var viewChanged = new TaskCompletionSource<PatientListViewChangedReason>();
            _patientList.ViewChanged += (sender, args) => viewChanged.TrySetResult(args.Reason);
            await CreatePatientAsync(tag + "B");

            Assert.Same(viewChanged.Task, await Task.WhenAny(viewChanged.Task, Task.Delay(10000)));
            Assert.Equal(PatientListViewChangedReason.ItemAdded, viewChanged.Task.Result);
            Assert.Equal(3, await _patientList.GetCountAsync());
            Assert.Equal(new[] { tag + "A", tag + "B", tag + "C" }, (await _patientList.GetRangeAsync(0, 3)).Select(patient => patient.LastName));
        }

        [Fact]
        public async Task AnEditIsRefusedWithoutAFirstNameOrAnIdentifierAndWithTheCardIdOfAnotherPatient()
        {
            var cardId = "C-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var existing = _patientManager.GetEditModel(null);
            existing.FirstName.Set("Jon");
            existing.LastName.Set("Holm");
            existing.CardId.Set(cardId);
            await _patientManager.CreateOrUpdateAsync(existing);

            var incomplete = _patientManager.GetEditModel(null);
            incomplete.LastName.Set("Holm");
            var duplicate = _patientManager.GetEditModel(null);
            duplicate.FirstName.Set("Jonas");
            duplicate.LastName.Set("Holm");
            duplicate.CardId.Set(cardId);

            Assert.Equal(new[] { BasicPatientManagementImpediments.FirstNameMissing, BasicPatientManagementImpediments.CardIdOrBirthDateRequired },
                await _patientManager.CanCreateOrUpdateAsync(incomplete));
            Assert.Equal(new[] { BasicPatientManagementImpediments.PatientCardIdNotUnique }, await _patientManager.CanCreateOrUpdateAsync(duplicate));
        }

        [Fact]
        public async Task ARegisteredPatientIsThePatientManagersCurrentPatientUntilAnotherIsRegistered()
        {
            var first = await CreatePatientAsync("Open-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var second = await CreatePatientAsync("Open-" + Guid.NewGuid().ToString("N").Substring(0, 8));

            await _registrationManager.RegisterPatientAsync(first);
            Assert.Equal(first.Guid, _patientManager.CurrentPatientModel.Guid);

            await _registrationManager.RegisterPatientAsync(second);
            Assert.Equal(second.Guid, _patientManager.CurrentPatientModel.Guid);

            await _registrationManager.RegisterPatientAsync(null);
            Assert.Null(_patientManager.CurrentPatientModel);
        }

        [Fact]
        public async Task AnOrderIsCreatedForAPatientAndItsStateChangesThroughTheOrderManager()
        {
            var patient = await CreatePatientAsync("Order-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var descriptor = _descriptorManager.CreateMediaBaseDescriptorModel("IO.Bitewing-" + Guid.NewGuid().ToString("N"), MediaCategory.RasterImage,
                MediaClassification.IntraoralXRayBitewing, true, true, null, null, null);
            _descriptorManager.SaveMediaBaseDescriptorModel(descriptor);

            var order = _orderManager.CreateOrderModel(patient, descriptor);
            _orderManager.SaveOrder(order);
            _orderManager.SetOrderState(order, OrderState.Accepted);
            _orderManager.SetOrderState(order, OrderState.InProgress);

            var stored = _orderManager.GetOrderModel(order.Guid);
            Assert.Equal((OrderState.InProgress, patient.Guid, patient.LastName, descriptor.LogicalName),
                (stored.State, stored.Patient.Guid, stored.Patient.LastName, stored.OrderMediaType.LogicalName));
            Assert.Throws<FenterixInvalidOperationException>(() => _orderManager.SetOrderState(stored, OrderState.Scheduled));
        }

        [Fact]
        public void TheUserManagerListsTheUsersWithTheirRolesAndTheActiveUsersOfARole()
        {
            var roles = _roleDataService.GetAll();
            var doctor = roles.FirstOrDefault(role => role.RoleName == "Doctor") ?? _roleDataService.Save(new RoleDto { Guid = Guid.NewGuid(), RoleName = "Doctor", IsVisible = true });
            var lastName = "Ahlberg-" + Guid.NewGuid().ToString("N");
            var active = _userDataService.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Ines", LastName = lastName, IsActive = true, IsVisible = true, Roles = new[] { doctor } });
            _userDataService.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Olaf", LastName = lastName, IsActive = false, IsVisible = true, Roles = new[] { doctor } });

            var listed = _userManager.GetAllUsers().Where(user => user.LastName == lastName).ToList();

            Assert.Equal(new[] { "Ines", "Olaf" }, listed.Select(user => user.FirstName).OrderBy(name => name));
            Assert.All(listed, user => Assert.Equal(RoleNames.Doctor, Assert.Single(user.Roles)));
            Assert.Equal(new[] { active.Guid }, _userManager.GetActiveUserModelsByRoleName(RoleNames.Doctor).Where(user => user.LastName == lastName).Select(user => user.Guid));
            Assert.Equal(doctor.Guid, _userManager.Doctor.Guid);
        }
    }
}
