using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Evvovik.Business.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using ImpromptuInterface;
using Microsoft.Practices.Unity;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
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
using VelnoLin.Presentation.PatientManagement;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.ReadWriteLockService;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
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
        private readonly PatientLayer _layer = new PatientLayer();
        private readonly MediaBaseDescriptorManager _descriptorManager;
        private readonly IOrderManager _orderManager;
        private readonly PatientRegistrationManager _registrationManager;
        private readonly IPatientListDataProvider _patientList;

        public PatientLayerTests()
        {
            _patientList = new PatientListDataProvider(new PatientCompactDataService(_layer.QueryProvider), new PatientModelFactory(() => _layer.PatientManager, _layer.UserManager), _layer.Events);
            _registrationManager = new PatientRegistrationManager(_layer.PatientManager, _layer.Locker, new StandardPatientClosable(), _layer.Events);

            _descriptorManager = new MediaBaseDescriptorManager(new MediaBaseDescriptorDataService(_layer.Repository, _layer.NotificationManager, _layer.SendingManager),
                null, LoggerService.GetInstance());
            _orderManager = new OrderManager(_descriptorManager, _layer.UserManager, new OrderDataService(_layer.Repository, _layer.NotificationManager, _layer.SendingManager,
                new OrderHelperDataService(_layer.QueryProvider), LoggerService.GetInstance()), new MediaBaseDataService(_layer.QueryProvider, _layer.Repository, _layer.SendingManager, _layer.Events),
                LoggerService.GetInstance());
        }

        private async Task<IPatientModel> CreatePatientAsync(string lastName)
        {
            var editModel = _layer.PatientManager.GetEditModel(null);
            editModel.FirstName.Set("Greta");
            editModel.LastName.Set(lastName);
            editModel.BirthDate.Set(new DateTime(1981, 5, 17));
            editModel.Gender.Set(Sex.Female);
            return await _layer.PatientManager.CreateOrUpdateAsync(editModel);
        }

        [Fact]
        public async Task APatientIsCreatedFoundChangedDeletedAndRestoredThroughThePatientManagerAndTheStorageService()
        {
            var cardId = "K-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var editModel = _layer.PatientManager.GetEditModel(null);
            editModel.FirstName.Set("Greta");
            editModel.LastName.Set("Lindqvist");
            editModel.BirthDate.Set(new DateTime(1981, 5, 17));
            editModel.CardId.Set(cardId);
            editModel.Gender.Set(Sex.Female);
            var saved = new List<Guid>();
            _layer.Events.GetEvent<PatientSavedEvent>().Subscribe(patient => saved.Add(patient.Guid), FenterixThreadOption.PublisherThread, true);

            var created = await _layer.PatientManager.CreateOrUpdateAsync(editModel);

            var found = await _layer.PatientManager.TryGetPatientByCardIdAsync(cardId, false);
            Assert.Equal((created.Guid, "Greta", "Lindqvist", Sex.Female, cardId), (found.Guid, found.FirstName, found.LastName, found.Sex, found.InternalCardId));
            Assert.True(found.Key > 0);

            var change = _layer.PatientManager.GetEditModel(found);
            change.LastName.Set("Lindqvist-Berg");
            await _layer.PatientManager.CreateOrUpdateAsync(change);
            Assert.Equal("Lindqvist-Berg", (await _layer.PatientManager.TryGetPatientAsync(created.Guid, false)).LastName);
            // The title and the plug-ins' saved-patient callbacks hear of each save.
            Assert.Equal(2, saved.Count(guid => guid == created.Guid));

            var deleted = await _layer.PatientManager.DeletePatientAsync(found);
            Assert.True(deleted.IsDeleted);
            Assert.Null(await _layer.PatientManager.TryGetPatientAsync(created.Guid, false));
            Assert.True((await _layer.PatientManager.TryGetPatientAsync(created.Guid, true)).IsDeleted);

            var restored = await _layer.PatientManager.UndeletePatientAsync(deleted);
            Assert.False(restored.IsDeleted);
        }

        /// <summary>
        /// A patient photo handed to the patient manager as a stream over the bytes of an image file reaches the patient
        /// storage service with those bytes.
        /// </summary>
        [Fact]
        public async Task APatientPhotoGivenAsAStreamOverItsBytesReachesThePatientStorage()
        {
            var photo = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            byte[] stored = null;
            var storage = TiltHeadTests.StandIn<IPatientStorageService>(call =>
            {
                stored = ((MemoryStream)call.Args[1]).ToArray();
                return Task.CompletedTask;
            });
            var patientManager = new PatientManager(LoggerService.GetInstance(), _layer.Events, null, storage, null, null, null, null, null, null, null);

            await patientManager.SavePatientImageAsync(Guid.NewGuid(), new MemoryStream(photo));

            Assert.Equal(photo, stored);
        }

        [Fact]
        public async Task ThePatientListSearchesFiltersSortsAndPagesThePatientsThroughTheCompactDataService()
        {
            var tag = "Listed" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var b = await CreatePatientAsync(tag + "B");
            var c = await CreatePatientAsync(tag + "C");
            var a = await CreatePatientAsync(tag + "A");
            await _layer.PatientManager.DeletePatientAsync(await CreatePatientAsync(tag + "D"));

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
        public async Task ThePatientListTakesAPatientCreatedOrRenamedWhileItIsShownIntoItsCountAndPagesInItsSortOrder()
        {
            var tag = "Shown" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var a = await CreatePatientAsync(tag + "A");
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

            // A, renamed to D, leaves the cached window's first place for its last: the window keeps its start.
            var modified = new TaskCompletionSource<bool>();
            _patientList.ViewChanged += (sender, args) => { if (args.Reason == PatientListViewChangedReason.ItemModified) modified.TrySetResult(true); };
            var rename = _layer.PatientManager.GetEditModel(a);
            rename.LastName.Set(tag + "D");
            await _layer.PatientManager.CreateOrUpdateAsync(rename);
            Assert.Same(modified.Task, await Task.WhenAny(modified.Task, Task.Delay(10000)));
            Assert.Equal(new[] { tag + "B", tag + "C", tag + "D" }, (await _patientList.GetRangeAsync(0, 3)).Select(patient => patient.LastName));
        }

        [Fact]
        public void ThePatientListModelListsThePatientsOfItsSearchTextAndAttendingDoctorAndReadsAPatientStoredSinceOnUpdate()
        {
            var tag = "Model" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var doctor = _layer.UserDataService.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Ines", LastName = tag, IsActive = true, IsVisible = true, Roles = new[] { DoctorRole() } });
            StorePatient(tag + "A", doctor.Key);
            StorePatient(tag + "B", null);
            // The search's resource URI needs the pack scheme.
            ModuleResourceDictionaryTests.RegisterPackScheme();
            var search = new PatientSearch(LoggerService.GetInstance(), _layer.PatientManager, LegacyPatients());
            var model = new PatientListModel(search, _layer.UserManager, null, LoggerService.GetInstance());
            var changes = 0;
            model.DataChanged += (sender, args) => changes++;
            string[] Listed() => model.FetchRange(0, model.FetchCount()).Select(patient => patient.LastName).ToArray();

            // As the patient screen hands the search text on, normalized for the database.
            model.SearchText = tag + "%";
            Assert.Equal(new[] { tag + "A", tag + "B" }, Listed());
            model.AttendingDoctorId = doctor.Key;
            Assert.Equal(new[] { tag + "A" }, Listed());

            // Stored past the patient manager (as by another station): only UpdateData brings it into the list.
            StorePatient(tag + "C", doctor.Key);
            model.UpdateData();
            Assert.Equal(new[] { tag + "A", tag + "C" }, Listed());
            Assert.Equal(3, changes);

            // A token search, as the patient screen starts it: the search text is looked for in the external patient id alone;
            // the screen sets the fields after the text, and the list reads anew with them.
            StorePatient("Token" + tag, doctor.Key, tag + "-7");
            model.SearchFields = new[] { "ExternalPatientId" };
            Assert.Equal(4, changes);
            Assert.Equal(new[] { "Token" + tag }, Listed());
            // No search text counts all of the doctor's patients.
            Assert.Equal(3, search.GetAllPatientsCountForSearchQuery(null, null, doctor.Key));
        }

        private LegacyPatientDataService LegacyPatients()
        {
            var patients = new LegacyPatientDataService(_layer.Repository, _layer.NotificationManager, _layer.SendingManager, LoggerService.GetInstance(), _layer.Events);
            PatientDataLayerTests.StopSavingLastMediaDates(patients);
            return patients;
        }

        private static void StorePatient(string lastName, int? attendingDoctorId, string externalPatientId = null)
        {
            using (var session = DataLayerSqliteTests.Database.Value.SessionFactory.GetNewSession())
            {
                session.Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Greta", LastName = lastName, Sex = Sex.Female, EntryDate = DateTime.Now, AttendingDoctorId = attendingDoctorId,
                    ExternalPatientId = externalPatientId });
                session.Flush();
            }
        }

        [Fact]
        public async Task AnEditIsRefusedWithoutAFirstNameOrAnIdentifierAndWithTheCardIdOfAnotherPatient()
        {
            var cardId = "C-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var existing = _layer.PatientManager.GetEditModel(null);
            existing.FirstName.Set("Jon");
            existing.LastName.Set("Holm");
            existing.CardId.Set(cardId);
            await _layer.PatientManager.CreateOrUpdateAsync(existing);

            var incomplete = _layer.PatientManager.GetEditModel(null);
            incomplete.LastName.Set("Holm");
            var duplicate = _layer.PatientManager.GetEditModel(null);
            duplicate.FirstName.Set("Jonas");
            duplicate.LastName.Set("Holm");
            duplicate.CardId.Set(cardId);

            Assert.Equal(new[] { BasicPatientManagementImpediments.FirstNameMissing, BasicPatientManagementImpediments.CardIdOrBirthDateRequired },
                await _layer.PatientManager.CanCreateOrUpdateAsync(incomplete));
            Assert.Equal(new[] { BasicPatientManagementImpediments.PatientCardIdNotUnique }, await _layer.PatientManager.CanCreateOrUpdateAsync(duplicate));
        }

        [Fact]
        public async Task ARegisteredPatientReachesTheSubscribersOfBothVersionsOfTheRegistrationEventUntilAnotherIsRegistered()
        {
            var first = await CreatePatientAsync("Open-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var second = await CreatePatientAsync("Open-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // The title's model takes the first version of the event (on the UI thread: here the test's synchronization context,
            // so it is waited for), the patient manager the one of the Events namespace.
            var title = new PatientDisplayModel(_layer.Events);
            async Task<Guid?> Title(Guid? expected)
            {
                for (var i = 0; i < 100 && title.CurrentPatient?.Guid != expected; i++)
                    await Task.Delay(50);
                return title.CurrentPatient?.Guid;
            }

            await _registrationManager.RegisterPatientAsync(first);
            Assert.Equal(first.Guid, _layer.PatientManager.CurrentPatientModel.Guid);
            Assert.Equal(first.Guid, await Title(first.Guid));

            _registrationManager.RegisterPatient(second);
            Assert.Equal(second.Guid, _layer.PatientManager.CurrentPatientModel.Guid);
            Assert.Equal(second.Guid, await Title(second.Guid));

            await _registrationManager.RegisterPatientAsync(null);
            Assert.Null(_layer.PatientManager.CurrentPatientModel);
            Assert.Null(await Title(null));
        }

        [Fact]
        public async Task AStoredPatientIsEditedThroughThePatientScreensModel()
        {
            var patient = await CreatePatientAsync("Edit-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var workflow = new ProgramsTests.Calls();
            var messages = new List<string>();
            var model = EditingModel(patient, workflow, messages);

            // The edit freezes the stored record as the patient model holds it; the save compares the record read again with it.
            model.EditPatientCommand.Execute(null);
            Assert.True(model.IsInEditState);
            var lastName = patient.LastName + "-Berg";
            model.EditPatient.LastName = lastName;
            model.SavePatient();

            Assert.Empty(messages);
            Assert.Equal(lastName, (await _layer.PatientManager.TryGetPatientAsync(patient.Guid, false)).LastName);
            Assert.Equal(lastName, patient.LastName);
            Assert.Equal(new[] { "DisableWorkflow", "EnableWorkflow" }, workflow.Received.Select(call => call.Name));
        }

        /// <summary>
        /// A stored patient edited on the patient screen's model into the names and birth date of another: the user
        /// is told that the patient exists, as for a new one, and the record stays as it was.
        /// </summary>
        [Fact]
        public async Task AStoredPatientEditedLikeAnotherIsToldAsADuplicate()
        {
            var tag = "Twin-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var other = await CreatePatientAsync(tag + "A");
            var patient = await CreatePatientAsync(tag + "B");
            var messages = new List<string>();
            var model = EditingModel(patient, new ProgramsTests.Calls(), messages);

            model.EditPatientCommand.Execute(null);
            model.EditPatient.LastName = other.LastName;
            model.SavePatient();

            Assert.EndsWith("] " + Evvovik.ImportModule.Resources.Properties.Resources.PatientWithSameDataAlreadyExists, Assert.Single(messages));
            Assert.Equal(tag + "B", (await _layer.PatientManager.TryGetPatientAsync(patient.Guid, false)).LastName);
            // The selected patient shows the record as stored, not the refused edit.
            Assert.Equal(tag + "B", patient.LastName);
        }

        /// <summary>
        /// The patient screen's model with the given patient selected, whose locks are granted; the messages that it shows
        /// are collected.
        /// </summary>
        private PatientManagementModel EditingModel(IPatientModel patient, ProgramsTests.Calls workflow, List<string> messages)
        {
            var locks = new ProgramsTests.Calls();
            locks.Answers["LockResource"] = args => new ILockLease[] { null };
            locks.Answers["InvokeInSafeLock"] = args => { ((Action)args[1])(); return null; };
            var row = new ProgramsTests.Calls();
            row.Answers["get_PatientModel"] = args => patient;
            _layer.Events.GetEvent<ConfirmMessageEvent>().Subscribe(message => messages.AddRange(message.Messages), FenterixThreadOption.PublisherThread, true);
            var model = new PatientManagementModel(null, null, _layer.Events, LoggerService.GetInstance(), _layer.PatientManager,
                new PatientListModel(null, _layer.UserManager, null, LoggerService.GetInstance()), locks.ActLike<ILockManager>(), new ProgramsTests.Calls().ActLike<INotificationClient>(),
                LegacyPatients(), workflow.ActLike<IWorkflowManager>(), new StandardPatientClosable(), new TimeoutRunnerFactory(), new WorkflowTests.InlineDispatcher(), _layer.UserManager);
            // The list's selection handler asks WPF's Application, and a list row WPF's weak event manager, which Mono lacks:
            // the selected row, which the model asks only for its patient, is set as that handler sets it.
            typeof(PatientManagementModel).GetField("_selectedPatientItem", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(model, row.ActLike<IPatientListPresentationItem>());
            return model;
        }

        /// <summary>
        /// A new patient with the names and birth date of a stored one, saved on the patient screen's model: the
        /// user is told that the patient exists, not that it could not be saved.
        /// </summary>
        [Fact]
        public async Task ANewPatientLikeAStoredOneIsToldAsADuplicate()
        {
            var patient = await CreatePatientAsync("Twin-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var messages = new List<string>();
            _layer.Events.GetEvent<ConfirmMessageEvent>().Subscribe(message => messages.AddRange(message.Messages), FenterixThreadOption.PublisherThread, true);
            var model = new PatientManagementModel(null, null, _layer.Events, LoggerService.GetInstance(), _layer.PatientManager,
                new PatientListModel(null, _layer.UserManager, null, LoggerService.GetInstance()), new ProgramsTests.Calls().ActLike<ILockManager>(), new ProgramsTests.Calls().ActLike<INotificationClient>(),
                LegacyPatients(), new ProgramsTests.Calls().ActLike<IWorkflowManager>(), new StandardPatientClosable(), new TimeoutRunnerFactory(), new WorkflowTests.InlineDispatcher(), _layer.UserManager);

            model.NewPatientCommand.Execute(null);
            model.EditPatient.FirstName = patient.FirstName;
            model.EditPatient.LastName = patient.LastName;
            model.EditPatient.BirthDate = patient.BirthDate;
            model.SavePatient();

            // The duplicate's message leads with the log id of the exception.
            Assert.EndsWith("] " + Evvovik.ImportModule.Resources.Properties.Resources.PatientWithSameDataAlreadyExists, Assert.Single(messages));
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

        /// <summary>
        /// The exposure's new-order source, released (going back from the device's view): its order, once an exposure on it
        /// started and finished, is kept as completed; an order only accepted is discarded.
        /// </summary>
        [Fact]
        public async Task ReleasingTheNewOrderSourceKeepsAFinishedOrderAndDiscardsAnAcceptedOne()
        {
            var patient = await CreatePatientAsync("New-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var descriptor = _descriptorManager.CreateMediaBaseDescriptorModel("IO.Bitewing-" + Guid.NewGuid().ToString("N"), MediaCategory.RasterImage,
                MediaClassification.IntraoralXRayBitewing, true, true, null, null, null);
            _descriptorManager.SaveMediaBaseDescriptorModel(descriptor);
            IScheduledOrderSource NewSource() => (IScheduledOrderSource)Activator.CreateInstance(typeof(IScheduledOrderSource).Assembly.GetType("Evvovik.Exposure.Client.OrderSource.NewOrderSource"), _orderManager);

            var finished = NewSource().AcceptOrder(patient, descriptor);
            var order = finished.OrderModel.Guid;
            finished.StartExposure().FinishExposure();
            finished.ReleaseOrder();
            var accepted = NewSource().AcceptOrder(patient, descriptor);
            var discarded = accepted.OrderModel.Guid;
            accepted.ReleaseOrder();

            Assert.Equal(OrderState.Completed, _orderManager.GetOrderModel(order).State);
            Assert.Throws<FenterixElementNotFoundException>(() => _orderManager.GetOrderModel(discarded));
        }

        /// <summary>
        /// An existing order taken up for exposure (the ambient order source) and released again is scheduled and claimed
        /// by no station.
        /// </summary>
        [Fact]
        public async Task AnAmbientOrderAcceptedAndReleasedIsScheduledForNoStation()
        {
            var patient = await CreatePatientAsync("Ambient-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var descriptor = _descriptorManager.CreateMediaBaseDescriptorModel("IO.Bitewing-" + Guid.NewGuid().ToString("N"), MediaCategory.RasterImage,
                MediaClassification.IntraoralXRayBitewing, true, true, null, null, null);
            _descriptorManager.SaveMediaBaseDescriptorModel(descriptor);
            var order = _orderManager.CreateOrderModel(patient, descriptor);
            _orderManager.SaveOrder(order);
            var source = (IScheduledOrderSource)Activator.CreateInstance(typeof(IScheduledOrderSource).Assembly.GetType("Evvovik.Exposure.Client.OrderSource.AmbientOrderSource"),
                new ProgramsTests.Calls().ActLike<IMediaDescriptorNameResolver>(), _orderManager, order);

            source.AcceptOrder(patient, descriptor).ReleaseOrder();

            var stored = _orderManager.GetOrderModel(order.Guid);
            Assert.Equal((OrderState.Scheduled, null), (stored.State, stored.RequestingStation));
        }

        /// <summary>
        /// A child order made without regions of its own keeps its parent's teeth, and an order imported with its original
        /// creation time keeps that time.
        /// </summary>
        [Fact]
        public async Task AChildOrderWithoutRegionsKeepsItsParentsTeethAndAnImportedOrderItsCreationTime()
        {
            var patient = await CreatePatientAsync("Child-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var descriptor = _descriptorManager.CreateMediaBaseDescriptorModel("IO.Periapical-" + Guid.NewGuid().ToString("N"), MediaCategory.RasterImage,
                MediaClassification.IntraoralXRayBitewing, true, true, null, null, null);
            _descriptorManager.SaveMediaBaseDescriptorModel(descriptor);
            var order = _orderManager.CreateOrderModel(patient, descriptor);
            order.ClassicRegions.AddRange(new[] { "11", "12" });
            _orderManager.SaveOrder(order);

            var child = _orderManager.CreateSavedChildOrder(order, null, null);

            Assert.Equal(new[] { "11", "12" }, _orderManager.GetOrderModel(child.Guid).ClassicRegions);
            var created = new DateTime(2019, 3, 4, 10, 30, 0);
            var imported = _orderManager.CreateOrderForImportExtended(created, descriptor, patient, patient.LastName, false, 0);
            _orderManager.ImportOrder(imported);
            Assert.Equal(created, _orderManager.GetOrderModel(imported.Guid).CreationTimeStamp);
        }

        /// <summary>
        /// An order refreshed after another station changed its indicating doctor shows the new doctor.
        /// </summary>
        [Fact]
        public async Task ARefreshedOrderShowsTheIndicatingDoctorStoredSince()
        {
            var patient = await CreatePatientAsync("Doctor-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var descriptor = _descriptorManager.CreateMediaBaseDescriptorModel("IO.Bitewing-" + Guid.NewGuid().ToString("N"), MediaCategory.RasterImage,
                MediaClassification.IntraoralXRayBitewing, true, true, null, null, null);
            _descriptorManager.SaveMediaBaseDescriptorModel(descriptor);
            var first = _layer.UserDataService.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Ines", LastName = "First", IsActive = true, IsVisible = true, Roles = new[] { DoctorRole() } });
            var second = _layer.UserDataService.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Jonas", LastName = "Second", IsActive = true, IsVisible = true, Roles = new[] { DoctorRole() } });
            var order = _orderManager.CreateOrderModel(patient, descriptor);
            order.IndicatingDoctor = _layer.UserManager.GetUserModel(first.Guid);
            _orderManager.SaveOrder(order);
            var elsewhere = _orderManager.GetOrderModel(order.Guid);
            elsewhere.IndicatingDoctor = _layer.UserManager.GetUserModel(second.Guid);
            _orderManager.SaveOrder(elsewhere);

            Assert.True(_orderManager.TryRefreshOrderInternal(order));

            Assert.Equal(second.Guid, order.IndicatingDoctor.Guid);
        }

        [Fact]
        public void TheUserManagerListsTheUsersWithTheirRolesAndTheActiveUsersOfARole()
        {
            var doctor = DoctorRole();
            var lastName = "Ahlberg-" + Guid.NewGuid().ToString("N");
            var active = _layer.UserDataService.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Ines", LastName = lastName, IsActive = true, IsVisible = true, Roles = new[] { doctor } });
            _layer.UserDataService.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Olaf", LastName = lastName, IsActive = false, IsVisible = true, Roles = new[] { doctor } });

            var listed = _layer.UserManager.GetAllUsers().Where(user => user.LastName == lastName).ToList();

            Assert.Equal(new[] { "Ines", "Olaf" }, listed.Select(user => user.FirstName).OrderBy(name => name));
            Assert.All(listed, user => Assert.Equal(RoleNames.Doctor, Assert.Single(user.Roles)));
            Assert.Equal(new[] { active.Guid }, _layer.UserManager.GetActiveUserModelsByRoleName(RoleNames.Doctor).Where(user => user.LastName == lastName).Select(user => user.Guid));
            Assert.Equal(doctor.Guid, _layer.UserManager.Doctor.Guid);
        }

        private RoleDto DoctorRole() => _layer.RoleDataService.GetAll().FirstOrDefault(role => role.RoleName == "Doctor")
            ?? _layer.RoleDataService.Save(new RoleDto { Guid = Guid.NewGuid(), RoleName = "Doctor", IsVisible = true });
    }

    /// <summary>
    /// The patient and user layer on the SQLite database of <see cref="DataLayerSqliteTests"/>, joined as the essential and
    /// standalone server configurations join it, for the tests of the patient layer and of the workflows above it.
    /// </summary>
    internal sealed class PatientLayer
    {
        public readonly FenterixEventAggregator Events = new FenterixEventAggregator();
        public readonly NHibernateDataRepository Repository;
        public readonly NHibernateDbQueryProvider QueryProvider;
        public readonly NotificationManager NotificationManager;
        public readonly NotificationSendingManager SendingManager;
        public readonly IUserDataService UserDataService;
        public readonly IRoleDataService RoleDataService;
        public readonly UserManager UserManager;
        public readonly Locker Locker;
        public readonly IPatientManager PatientManager;

        public PatientLayer()
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var logger = LoggerService.GetInstance();
            var receiver = new StandaloneNotificationReceiver();
            NotificationManager = new NotificationManager(new NotificationRegistry(), receiver);
            SendingManager = new NotificationSendingManager(new StandaloneNotificationSender(receiver));
            Repository = new NHibernateDataRepository(sessionFactory, logger);
            QueryProvider = new NHibernateDbQueryProvider(sessionFactory);

            var container = new FenterixContainer(new UnityContainer());
            UserDataService = new UserDataService(Repository);
            RoleDataService = new RoleDataService(Repository);
            UserManager = new UserManager(container, UserDataService, RoleDataService, Events, new CachingHelper<Array>(), NotificationManager);
            container.Register<IUserModel, UserModel>();
            container.Fluent(configuration => configuration.RegisterSingletonInstance(UserManager).SetRole<IUserManager>());

            var lockService = LockServerParticipantsFactory.CreateLockService(logger, NotificationManager, SendingManager);
            Locker = new Locker(LockClientParticipantsFactory.CreateLockManager(lockService, logger, NotificationManager, new NotificationReceivingManager(receiver)),
                lockService, logger, Events);
            Locker.Initialize(nameof(PatientLayer));

            var storageService = new PatientStorageService(null, QueryProvider, new NHibernateDbEntityScopedManipulator(logger, sessionFactory), null, SendingManager, null);
            PatientManager patientManager = null;
            patientManager = new PatientManager(logger, Events, new PatientCompactDataService(QueryProvider), storageService,
                new PatientModelFactory(() => patientManager, UserManager), new PatientLegacyModelFactory(() => patientManager, UserManager), UserManager,
                new MediaQueryDataService(Repository), new MediaBaseDataService(QueryProvider, Repository, SendingManager, Events),
                new MediaSessionDataService(Repository, QueryProvider), Locker);
            PatientManager = patientManager;
        }

        public IPatientModel Create(string firstName, DateTime? latestMediaDate)
        {
            var editModel = PatientManager.GetEditModel(null);
            editModel.FirstName.Set(firstName);
            editModel.LastName.Set("Wf" + Guid.NewGuid().ToString("N").Substring(0, 12));
            editModel.BirthDate.Set(new DateTime(1979, 8, 9));
            editModel.Gender.Set(Sex.Female);
            editModel.LatestMediaDate.Set(latestMediaDate);
            return PatientManager.CreateOrUpdate(editModel);
        }
    }
}
