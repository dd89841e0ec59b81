using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Xml.Linq;
using Evvovik.RawDataEraser.Client;
using Evvovik.RawDataEraser.ServiceContracts;
using Microsoft.Practices.Unity;
using VelnoLin;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.PatientManagement.Events;
using VelnoLin.Data.Dto;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Services.Host;
using VelnoLin.Services.LockingService.Contracts.Service;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Communication.WcfProxy;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Order;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The hosting's listeners and WCF hosts run apart from the other tests, as the locking service's do.
    /// </summary>
    [CollectionDefinition(nameof(ServerProgramTests), DisableParallelization = true)]
    public class ServerProgramCollection
    {
    }

    /// <summary>
    /// The server program as it starts (mono VelnoLin.Services.Host.exe, from a copy of its folder whose configuration
    /// names free ports of this machine over http): a new SQLite database, the bootstrapper in the server role and the
    /// hosting of what the registrars collected. The data-encryption certificate of an installation that it needs is the
    /// test one where the user's store lacks it. Stopped by ending its process.
    /// </summary>
    public sealed class ServerProgramFixture : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ServerProgramTests-" + Guid.NewGuid().ToString("N"));
        private readonly Process _program;
        private readonly XElement _consumer;

        public ServerProgramFixture()
        {
            var built = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../build/VelnoLin.Services.Host/bin/Debug/net48"));
            Directory.CreateDirectory(_folder);
            // Not what the program makes when started in its folder: the database and the media share (MediaShare.config's).
            foreach (var file in Directory.GetFiles(built, "*", SearchOption.AllDirectories).Where(file => Path.GetFileName(file) != "Fenterix.db" && !file.StartsWith(Path.Combine(built, "MediaShare") + Path.DirectorySeparatorChar)))
            {
                var copy = Path.Combine(_folder, file.Substring(built.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            var configurationFile = Path.Combine(_folder, "VelnoLin.Services.Host.exe.config");
            var configuration = XDocument.Load(configurationFile);
            var consumer = _consumer = configuration.Root.Element("serviceConsumer");
            foreach (var port in new[] { "AppServicesPort", "SecuredAppServicesPort", "HighSecuredAppServicesPort", "DataServicesPort", "SecuredDataServicesPort" })
            {
                consumer.SetAttributeValue(port, FreePort());
            }

            consumer.SetAttributeValue("SecuredAppServicesHttpTransport", "http");
            consumer.SetAttributeValue("SecuredDataServicesHttpTransport", "http");
            // The URL roots are the configuration's defaults, which the program's configuration keeps.
            var defaults = ServiceConsumerConfiguration.GetInstance();
            AppServices = $"http://localhost:{consumer.Attribute("AppServicesPort").Value}/{defaults.AppServicesUrlRoot}/";
            configuration.Root.Element("serviceConfiguration").Descendants("add").Single(group => group.Attribute("name").Value == "appServices")
                .SetAttributeValue("baseUrl", AppServices.TrimEnd('/'));
            configuration.Save(configurationFile);
            WriteMigrationPlugin(Path.Combine(_folder, "EO2MigrationModule.dll"));
            // The raw data eraser plug-ins of the tree in the media share's plug-in folder.
            RawDataEraserTests.CopyPlugin("EO2RawDataEraser", Path.Combine(_folder, "MediaShare", "Plugins", "EO2"));
            RawDataEraserTests.CopyPlugin("XGRawDataEraser", Path.Combine(_folder, "MediaShare", "Plugins", "XG"));
            Services = $"http://localhost:{consumer.Attribute("DataServicesPort").Value}/{defaults.UrlRoot}/";
            DataServices = $"http://localhost:{consumer.Attribute("SecuredDataServicesPort").Value}/{defaults.UrlRoot}/";

            TestCertificates.EnsureDataEncryptionInstalled();
            // The tests' own HTTP clients, as the client program's: Mono's listener at the server closes a connection idle for 15 s.
            ServicePointManager.MaxServicePointIdleTime = 10000;

            var start = new ProcessStartInfo("mono", "VelnoLin.Services.Host.exe")
            {
                WorkingDirectory = _folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            _program = Process.Start(start);
            // Serving once the program says so: after its start (the database, the configurations, the modules) and the server
            // migrations, which run once its services are open; a call made during them waits, under load for long.
            var serving = new ManualResetEventSlim();
            _program.OutputDataReceived += (sender, line) =>
            {
                if (line.Data?.StartsWith("Press Ctrl+C") == true)
                {
                    serving.Set();
                }
            };
            _program.BeginOutputReadLine();
            _program.BeginErrorReadLine();

            for (var waited = 0; !_program.HasExited && waited < 180; waited++)
            {
                if (serving.Wait(1000))
                {
                    return;
                }
            }

            Dispose();
            throw new InvalidOperationException("The server program did not start.");
        }

        /// <summary>
        /// The client's proxy of a hosted WCF service, under the name that the clients' endpoints give it.
        /// </summary>
        public T Proxy<T>(string name) where T : class => new WcfClientProxyGenerator(LoggerService.GetInstance()).Create(new ServiceMetadata<T>(),
            new ServiceEndpoint(ContractDescription.GetContract(typeof(T)), new BasicHttpBinding(), new EndpointAddress(new Uri(Services + name))));

        /// <summary>
        /// A client program's App.config (build/&lt;program&gt;) written beside this server program, in the Client role: its
        /// serviceConsumer names this server's ports and transports, its WCF endpoints this server's services; its log is here.
        /// </summary>
        public string ClientConfiguration(string program)
        {
            var configuration = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"../../../../../build/{program}/App.config"));
            configuration.Root.Element("serviceConsumer").ReplaceAttributes(_consumer.Attributes().Where(attribute => attribute.Name != "FenterixRestRole"), new XAttribute("FenterixRestRole", "Client"));
            foreach (var endpoint in configuration.Root.Descendants("endpoint"))
            {
                endpoint.SetAttributeValue("address", new UriBuilder(endpoint.Attribute("address").Value) { Port = new Uri(Services).Port }.Uri);
            }

            var file = Path.Combine(_folder, program + "." + Guid.NewGuid().ToString("N") + ".config");
            configuration.Root.Descendants("appender").Elements("file").Single().SetAttributeValue("value", file + ".log");
            configuration.Save(file);
            return file;
        }

        /// <summary>
        /// The program's log (its App.config's file appender).
        /// </summary>
        public string Log
        {
            get
            {
                using (var log = new StreamReader(new FileStream(Path.Combine(_folder, "VelnoLin.Services.Host.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    return log.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// A plug-in beside the program as the API's server stubs look for it ("*Module.dll"): a server migration stub
        /// that takes its work from the EO2 raw-data migration's.
        /// </summary>
        private static void WriteMigrationPlugin(string path)
        {
            var assembly = Mono.Cecil.AssemblyDefinition.CreateAssembly(new Mono.Cecil.AssemblyNameDefinition("EO2MigrationModule", new Version(1, 0)), "EO2MigrationModule.dll", Mono.Cecil.ModuleKind.Dll);
            var module = assembly.MainModule;
            var stub = new Mono.Cecil.TypeDefinition("EO2Migration", "Stub", Mono.Cecil.TypeAttributes.Public | Mono.Cecil.TypeAttributes.Class,
                module.Import(typeof(Evvovik.EO2RawDataMigration.ServerMigrationStub)));
            var constructor = new Mono.Cecil.MethodDefinition(".ctor", Mono.Cecil.MethodAttributes.Public | Mono.Cecil.MethodAttributes.HideBySig
                | Mono.Cecil.MethodAttributes.SpecialName | Mono.Cecil.MethodAttributes.RTSpecialName, module.TypeSystem.Void);
            var il = constructor.Body.GetILProcessor();
            il.Emit(Mono.Cecil.Cil.OpCodes.Ldarg_0);
            il.Emit(Mono.Cecil.Cil.OpCodes.Call, module.Import(typeof(Evvovik.EO2RawDataMigration.ServerMigrationStub).GetConstructor(Type.EmptyTypes)));
            il.Emit(Mono.Cecil.Cil.OpCodes.Ret);
            stub.Methods.Add(constructor);
            module.Types.Add(stub);
            assembly.Write(path);
        }

        /// <summary>
        /// The root of the app services on the app-services port.
        /// </summary>
        public string AppServices { get; }

        /// <summary>
        /// The root of the WCF services on the data-services port.
        /// </summary>
        public string Services { get; }

        /// <summary>
        /// The root of the data services' REST controllers (the clients' data service clients) on the secured data-services port.
        /// </summary>
        public string DataServices { get; }

        /// <summary>
        /// The media share that the program's MediaShare.config names, in its folder.
        /// </summary>
        public string MediaShareFolder => Path.Combine(_folder, "MediaShare");

        public void Dispose()
        {
            if (!_program.HasExited)
            {
                _program.Kill();
                _program.WaitForExit();
            }

            Directory.Delete(_folder, true);
        }

        private static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }
    }

    /// <summary>
    /// The server program's hosting: what the facade stubs registered with the server's registrars is served over HTTP
    /// on the ports of the service consumer configuration, below the app services' URL root, and its WCF services.
    /// </summary>
    [Collection(nameof(ServerProgramTests))]
    public class ServerProgramTests : IClassFixture<ServerProgramFixture>
    {
        private readonly ServerProgramFixture _server;

        public ServerProgramTests(ServerProgramFixture server) => _server = server;

        [Fact]
        public void TheV3EntryPointAnswersOverHttpOnTheAppServicesPort()
        {
            using (var client = new HttpClient())
            {
                var answer = client.GetAsync(_server.AppServices + "v3").Result;

                Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                Assert.Contains("App Services V3", answer.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// The locking service that the server program hosts over WCF on the data-services port: through the code's own
        /// client proxy, a lock that one session holds is refused to another until the first releases it.
        /// </summary>
        [Fact]
        public void ALockTakenThroughTheHostedLockingServiceIsRefusedToASecondHolder()
        {
            var locking = _server.Proxy<ILockingService>("lockingService");
            var resource = new[] { Guid.NewGuid().ToString() };

            Assert.True(locking.AcquireSafe("first", resource, "first", false).Single().Success);
            Assert.False(locking.AcquireSafe("second", resource, "second", false).Single().Success);
            locking.Release("first", resource);
            Assert.True(locking.AcquireSafe("second", resource, "second", false).Single().Success);
        }

        /// <summary>
        /// Each server service that the client program's proxies name (the client endpoints of build/Sidexis4's App.config,
        /// but the maintenance service's, whose contract WCF refuses) is hosted: its address answers a GET otherwise than
        /// an address that nothing hosts.
        /// </summary>
        [Fact]
        public void EveryServiceThatTheClientsProxiesNameIsHosted()
        {
            var configuration = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../build/Sidexis4/App.config"));
            var names = configuration.Descendants("client").Elements("endpoint").Select(endpoint => endpoint.Attribute("name").Value).Where(name => name != "maintenanceService");
            using (var client = new HttpClient())
            {
                var unhosted = client.GetAsync(_server.Services + Guid.NewGuid()).Result.StatusCode;

                Assert.Empty(names.Where(name => client.GetAsync(_server.Services + name).Result.StatusCode == unhosted));
            }
        }

        /// <summary>
        /// The raw data eraser's settings page over the client's proxy of the hosted eraser service (the "rawDataEraser"
        /// endpoint): a chosen interval marks the page modified, is saved through the service and loaded back by a new page.
        /// The page's model adds it to a settings section, a WPF type, so a plain model stands in for it.
        /// </summary>
        [Fact]
        public void TheRawDataEraserPageSavesItsIntervalThroughTheHostedService()
        {
            var eraser = _server.Proxy<IRawDataEraserService>("rawDataEraser");
            var model = new SettingsPagesTests.PageModel();
            var page = new DeleteRawDataViewModel(eraser) { Model = model };
            page.LoadConfiguration();

            page.Frequency = DeletionInterval.Weekly;
            Assert.True(model.Content.IsModified);
            page.SaveConfiguration();

            var again = new DeleteRawDataViewModel(eraser) { Model = new SettingsPagesTests.PageModel() };
            again.LoadConfiguration();
            Assert.Equal(DeletionInterval.Weekly, again.Frequency);
        }

        /// <summary>
        /// The hosted eraser service loads the tree's two eraser plug-ins from the media share, and runs one of them now
        /// for its category.
        /// </summary>
        [Fact]
        public void TheHostedEraserServiceLoadsBothPluginsAndRunsOneNow()
        {
            var eraser = _server.Proxy<IRawDataEraserService>("rawDataEraser");

            var erasers = eraser.GetCurrentSettings().EraserSettings;
            Assert.Equal(new[] { Guid.Parse("D9FA01A1-57C4-4E53-AE32-D3AF5E7348AE"), Guid.Parse("F57397A9-B004-4149-A608-B46478618599") },
                erasers.Select(setting => setting.Guid).OrderBy(guid => guid.ToString()));
            eraser.RunNow(erasers.Single(setting => setting.Guid == Guid.Parse("D9FA01A1-57C4-4E53-AE32-D3AF5E7348AE")).RawDataCategories.Single());

            for (var waited = 0; waited < 60 && !_server.Log.Contains("[Erase] Stopping erase task."); waited++)
            {
                Thread.Sleep(500);
            }
            Assert.Contains("[Erase] Stopping erase task. '0' datasets were deleted.", _server.Log);
        }

        /// <summary>
        /// The media loader service that the client's volume loaders take, through a streaming proxy as the client registers
        /// it (its buffered calls at "mediaLoaderService", its streamed ones at "Streaming" below it): an XG volume's
        /// reconstruction parameters and its slices, gzip-compressed on the fly, as the Evvovik volume loader reads them.
        /// </summary>
        [Fact]
        public void AnXGVolumeStreamsFromTheHostedMediaLoaderService()
        {
            var folder = Path.Combine(_server.MediaShareFolder, "xgvolume-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "desc.xml"), "<FOLDERDESC><BLOBs><BLOB PMNAME=\"2\" FILENAME=\"b.raw\"/><BLOB PMNAME=\"1\" FILENAME=\"a.raw\"/></BLOBs></FOLDERDESC>");
                File.WriteAllText(Path.Combine(folder, "Properties.xml"), "<PROPERTY_INFORMATION><PROPERTIES><PROPERTY name=\"NGDataDescription\" value=\"&lt;FBPParams/&gt;\"/></PROPERTIES></PROPERTY_INFORMATION>");
                File.WriteAllBytes(Path.Combine(folder, "a.raw"), new byte[] { 1, 2, 3 });
                File.WriteAllBytes(Path.Combine(folder, "b.raw"), new byte[] { 4, 5 });
                var address = _server.Services + "mediaLoaderService";
                var loader = new WcfClientProxyGenerator(LoggerService.GetInstance()).Create(new ServiceMetadata<IMediaLoaderService>(),
                    new ServiceEndpoint(ContractDescription.GetContract(typeof(IMediaLoaderService)), new BasicHttpBinding { TransferMode = TransferMode.Streamed }, new EndpointAddress(address + "/Streaming")),
                    new ServiceEndpoint(ContractDescription.GetContract(typeof(IMediaLoaderService)), new BasicHttpBinding(), new EndpointAddress(address)));

                Assert.Equal("<FBPParams/>", loader.GetXGFbpParamsXml(folder));
                var slices = new MemoryStream();
                using (var stream = new System.IO.Compression.GZipStream(loader.LoadXGVolume(folder, true), System.IO.Compression.CompressionMode.Decompress))
                {
                    stream.CopyTo(slices);
                }

                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, slices.ToArray());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The database backup, run as its users run it (from a copy of its folder, a SQL Server hibernate.cfg above it and
        /// its App.config's provisioning endpoint on this server), asks the server program's provisioning service over WCF
        /// for the server job; the server's new SQLite database holds none (the server wizard stores it), which the backup
        /// logs, and it backs up nothing.
        /// </summary>
        [Fact]
        public void TheBackupAsksTheServerProgramsProvisioningServiceForTheServerJob()
        {
            var built = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../build/Evvovik.Data.DatabaseAdministration/bin/Debug/net48"));
            var root = Path.Combine(Path.GetTempPath(), "ServerProgramTests-" + Guid.NewGuid().ToString("N"));
            var folder = Path.Combine(root, "backup", "net48");
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(Path.Combine(root, "backup", "SOUP"));
            foreach (var file in Directory.GetFiles(built).Where(file => !file.EndsWith(".log")))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }

            File.WriteAllText(Path.Combine(root, "backup", "hibernate.cfg"), "<hibernate-configuration xmlns=\"urn:nhibernate-configuration-2.2\"><session-factory>" +
                "<property name=\"connection.driver_class\">NHibernate.Driver.SqlClientDriver</property>" +
                "<property name=\"connection.connection_string\">Data Source=localhost;Initial Catalog=SIDEXIS</property></session-factory></hibernate-configuration>");
            var configurationFile = Path.Combine(folder, "Evvovik.Data.DatabaseAdministration.exe.config");
            var configuration = XDocument.Load(configurationFile);
            configuration.Descendants("endpoint").Single().SetAttributeValue("address", _server.Services + "provisioningService");
            configuration.Save(configurationFile);
            try
            {
                var start = new ProcessStartInfo("mono", "Evvovik.Data.DatabaseAdministration.exe") { UseShellExecute = false, WorkingDirectory = folder };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (var process = Process.Start(start))
                {
                    process.WaitForExit();
                }

                var log = File.ReadAllText(Path.Combine(folder, "Evvovik.Data.DatabaseAdministration.log"));
                Assert.Contains("Unable to find server provisioning record in database.", log);
                Assert.DoesNotContain("communication exception", log);
                Assert.DoesNotContain("Database backup done.", log);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// A network device registers over V5's device registration route of the server program and is in the list that
        /// the route gives the client's network device manager (Evvovik.Api.AppServices.V5.Internal.ClientModule; not loaded here: it holds a WPF field). The take
        /// types that the device accepts arrive as its model's supported media: the descriptor of the logical name that
        /// each take type maps to (DDMediaTypeConverter, "XI" to "XRay2D.Intraoral"), over the client's proxy of the
        /// hosted descriptor data service.
        /// </summary>
        [Fact]
        public void ANetworkDeviceRegisteredOverTheV5RouteIsListedAndItsTakeTypesAreItsModelsMedia()
        {
            var uid = "sensor-" + Guid.NewGuid().ToString("N");
            var registration = Newtonsoft.Json.JsonConvert.SerializeObject(new Evvovik.Api.AppServices.V5.Types.Device.DeviceRegistrationInfo
            {
                Uid = uid, DisplayName = "Network sensor", AcquisitionViewUrl = "http://localhost/acquire", DeviceStatusUrl = "http://localhost/status",
                AcceptedTakeTypes = new[] { Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType.XrayIntraoral }
            });
            Evvovik.Api.AppServices.V5.Types.Device.RegisteredDeviceInfo listed;
            using (var client = new HttpClient())
            {
                var posted = client.PostAsync(_server.AppServices + "v5/deviceRegistration", new StringContent(registration, System.Text.Encoding.UTF8, "application/json")).Result;
                Assert.True(posted.IsSuccessStatusCode, posted.Content.ReadAsStringAsync().Result);
                listed = Assert.Single(Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<Evvovik.Api.AppServices.V5.Types.Device.RegisteredDeviceInfo>>(
                    client.GetStringAsync(_server.AppServices + "v5/deviceRegistration").Result), device => device.Uid == uid);
            }

            var library = typeof(Evvovik.Api.AppServices.V5.Device.DeviceRegistrationExtensions).Assembly;
            var modelType = library.GetType("Evvovik.Api.AppServices.V5.Internal.ClientModule.NetworkDeviceModel", true);
            var logger = LoggerService.GetInstance();
            var descriptors = IntraoralDescriptors();

            // The model as the module's container builds it for the manager (the device's uid, the services that its
            // Update and logging use), updated with what the list gives, as the manager's UpdateDevice does.
            var device = (VelnoLin.Business.DeviceManagement.Contracts.IDeviceModel)Activator.CreateInstance(modelType, logger, null, null, null, null, descriptors, null, null, null, null, uid, null);
            modelType.GetMethod("Update").Invoke(device, new object[] { listed.DisplayName, listed.CurrentDeviceState, listed.AcquisitionViewUrl, listed.SettingsViewUrl,
                listed.DeviceStatusUrl, listed.LastUpdateTime, listed.IconUri, listed.UseWholeSpaceForAcquisitionView, listed.AcceptedTakeTypes, listed.Location, null, listed.ShowInSettings });
            Assert.Equal("Network sensor", device.Name);
            Assert.Equal(new[] { "XRay2D.Intraoral" }, device.GetSupportedMedia().Select(media => media.LogicalName));
        }

        /// <summary>
        /// A network device registered through the client's V3 service facade for intraoral takes is listed by it with the
        /// intraoral code, and the client's V3 network device model (Evvovik.Api.AppServices.V3.Internal.ClientModule) updated with that listing, as its manager does,
        /// offers the device for an order of the intraoral descriptor.
        /// </summary>
        [Fact]
        public void ANetworkDeviceRegisteredOverV3ForIntraoralTakesIsOfferedForAnIntraoralOrder()
        {
            var facade = new Evvovik.Api.AppServices.V3.Client.ServiceFacade(new Evvovik.Api.AppServices.V3.Client.AddressHelper(_server.AppServices.TrimEnd('/')));
            var uid = "v3-" + Guid.NewGuid().ToString("N");
            facade.RegisterOrUpdateDevice(new Evvovik.Api.AppServices.V3.Types.Device.DeviceRegistrationInfo { Uid = uid, DisplayName = "V3 sensor",
                AcquisitionViewUrl = "http://localhost/acquire", DeviceStatusUrl = "http://localhost/status", AcceptedTakeTypes = new[] { Evvovik.Api.AppServices.V3.Types.Media.ClassicTakeType.Intraoral } });
            var listed = facade.GetDevices().Single(device => device.Uid == uid);
            Assert.Equal(new[] { "XI" }, listed.AcceptedTakeTypes);

            var descriptors = IntraoralDescriptors();
            var modelType = typeof(Evvovik.Api.AppServices.V3.Client.ServiceFacade).Assembly.GetType("Evvovik.Api.AppServices.V3.Internal.ClientModule.NetworkDeviceModel", true);
            var model = (VelnoLin.Business.DeviceManagement.Contracts.IDeviceModel)Activator.CreateInstance(modelType, LoggerService.GetInstance(), null, null, null, descriptors, null, null, null, uid);
            modelType.GetMethod("Update").Invoke(model, new object[] { listed.DisplayName, listed.CurrentDeviceState, listed.AcquisitionViewUrl, listed.SettingsViewUrl,
                listed.DeviceStatusUrl, listed.LastUpdateTime, listed.IconUri, listed.UseWholeSpaceForAcquisitionView, listed.AcceptedTakeTypes });
            Assert.True(model.CheckAvailability(TiltHeadTests.StandIn<IOrderModel>(call => descriptors.TryGetByLogicalName("XRay2D.Intraoral"))));
        }

        /// <summary>
        /// A network device registered through the client's V3 service facade without take types is in the facade's list;
        /// removed through the facade, as the network device settings page removes it, it is no longer there.
        /// </summary>
        [Fact]
        public void ANetworkDeviceRemovedThroughTheClientsV3FacadeIsNoLongerListed()
        {
            var facade = new Evvovik.Api.AppServices.V3.Client.ServiceFacade(new Evvovik.Api.AppServices.V3.Client.AddressHelper(_server.AppServices.TrimEnd('/')));
            var uid = "v3-" + Guid.NewGuid().ToString("N");
            facade.RegisterOrUpdateDevice(new Evvovik.Api.AppServices.V3.Types.Device.DeviceRegistrationInfo { Uid = uid, DisplayName = "V3 sensor",
                AcquisitionViewUrl = "http://localhost/acquire", DeviceStatusUrl = "http://localhost/status" });
            Assert.Contains(facade.GetDevices(), device => device.Uid == uid);

            facade.UnregisterDevice(uid);
            Assert.DoesNotContain(facade.GetDevices(), device => device.Uid == uid);
        }

        /// <summary>
        /// The V2 client's patient search by card id lists only the patient with that card, of two stored.
        /// </summary>
        [Fact]
        public void TheV2ClientsSearchByCardIdListsOnlyThatPatient()
        {
            var patients = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService");
            var card = "C-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var berg = patients.Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Anna", LastName = "Berg", CardId = card, BirthDate = new DateTime(1975, 2, 3) });
            patients.Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Lea", LastName = "Lind", BirthDate = new DateTime(1976, 4, 5) });

            var found = new Evvovik.Api.AppServices.V2.Client.ServiceFacade(new Evvovik.Api.AppServices.V2.Client.AddressHelper(_server.AppServices.TrimEnd('/'))).SearchPatient(100, 0, cardId: card);
            Assert.Equal(berg.Guid, Assert.Single(found.Patients).Id);
        }

        /// <summary>
        /// The client's descriptor manager over the hosted descriptor data service, with the intraoral X-ray descriptor ("XI").
        /// </summary>
        private VelnoLin.Business.Model.MediaBaseDescriptor.MediaBaseDescriptorManager IntraoralDescriptors()
        {
            var descriptors = new VelnoLin.Business.Model.MediaBaseDescriptor.MediaBaseDescriptorManager(_server.Proxy<IMediaBaseDescriptorDataService>("mediaBaseDescriptorDataService"), null, LoggerService.GetInstance());
            if (descriptors.TryGetByLogicalName("XRay2D.Intraoral") == null)
            {
                descriptors.SaveMediaBaseDescriptorModel(descriptors.CreateMediaBaseDescriptorModel("XRay2D.Intraoral", MediaCategory.RasterImage, MediaClassification.Dental, true, true, null, "XI", string.Empty));
            }

            return descriptors;
        }

        /// <summary>
        /// The records that the client's proxies of the hosted legacy patient and order data services carry arrive whole
        /// (PatientDto and OrderDto are data contracts, sent as the operations' parameters): a patient saved over the legacy
        /// patient data service is found by its guid, as the client's media summaries look it up, and the order that the
        /// client's order manager (VelnoLin.Business.OrderManagement) creates for it and saves over the order data service is read back with its patient.
        /// </summary>
        [Fact]
        public void APatientAndItsOrderAreSavedAndReadOverTheClientsProxiesOfTheHostedDataServices()
        {
            var patients = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService");
            var patient = patients.Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Vera", LastName = "Proxy", BirthDate = new DateTime(1990, 3, 4) });
            Assert.Equal((patient.Key, "Proxy"), (patients.GetByGuid(patient.Guid).Key, patient.LastName));

            var logger = LoggerService.GetInstance();
            var descriptors = new VelnoLin.Business.Model.MediaBaseDescriptor.MediaBaseDescriptorManager(_server.Proxy<IMediaBaseDescriptorDataService>("mediaBaseDescriptorDataService"), null, logger);
            var descriptor = descriptors.CreateMediaBaseDescriptorModel("Order-" + Guid.NewGuid().ToString("N"), MediaCategory.RasterImage, MediaClassification.Dental, true, true, null, null, string.Empty);
            descriptors.SaveMediaBaseDescriptorModel(descriptor);
            var orders = new VelnoLin.Business.OrderManagement.OrderManager(descriptors, null, _server.Proxy<IOrderDataService>("orderDataService"), null, logger);
            var order = orders.CreateOrderModel(new PatientSnapshot(patient.Key, patient.Guid, patient.FirstName, patient.LastName, patient.BirthDate, patient.Sex), descriptor);
            orders.SaveOrder(order);

            var loaded = orders.GetOrderModel(((IAccessOrderModelKey)order).Key);
            Assert.Equal((patient.Guid, OrderState.Scheduled, descriptor.LogicalName), (loaded.Patient.Guid, loaded.State, loaded.OrderMediaType.LogicalName));
        }

        /// <summary>
        /// The server migration of a plug-in beside the program (here one over the EO2 raw-data migration) runs at the
        /// start, through the API's server stub and the server's migration worker, after the app services that it calls
        /// serve: its synchronous part starts and reaches them (it asks the V2 device route, which the server does not serve).
        /// </summary>
        [Fact]
        public void APluginsServerMigrationRunsOnceTheAppServicesServe()
        {
            for (var waited = 0; waited < 60 && !_server.Log.Contains("Starting async server migration step"); waited++)
            {
                Thread.Sleep(500);
            }

            var log = _server.Log;

            Assert.Contains("Eo2RawDataMigration: sync started", log);
            Assert.DoesNotContain("Connection refused", log);
        }

        /// <summary>
        /// The private storage of the app services (V2's route, without the sign-in of V5's over the same store): a stored
        /// file is listed with its folder, read at its own address and deleted, and then not found; a request without a
        /// body makes a folder, listed empty.
        /// </summary>
        [Fact]
        public void AFileInThePrivateStorageIsListedReadAndDeletedAndABodilessPutMakesAFolder()
        {
            var root = _server.AppServices + "v2/privateStorage/ns" + Guid.NewGuid().ToString("N");
            using (var client = new HttpClient())
            {
                Assert.Equal(HttpStatusCode.OK, client.PutAsync(root + "/dir/a.txt", new StringContent("stored")).Result.StatusCode);
                var listed = Newtonsoft.Json.JsonConvert.DeserializeObject<Evvovik.Api.AppServices.V2.Types.PrivateStorage.DirectoryList>(client.GetStringAsync(root + "/dir").Result);
                Assert.Equal("stored", client.GetStringAsync(Assert.Single(listed.Files).GetUrl).Result);
                Assert.Equal(HttpStatusCode.OK, client.DeleteAsync(root + "/dir/a.txt").Result.StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(root + "/dir/a.txt").Result.StatusCode);

                var folder = root + "/made";
                Assert.Equal(HttpStatusCode.OK, client.PutAsync(folder, null).Result.StatusCode);
                Assert.Empty(Newtonsoft.Json.JsonConvert.DeserializeObject<Evvovik.Api.AppServices.V2.Types.PrivateStorage.DirectoryList>(client.GetStringAsync(folder).Result).Files);
            }
        }

        /// <summary>
        /// The V2 client stores a file in the private storage again and again, each time over its own request, and reads
        /// the last content back.
        /// </summary>
        [Fact]
        public void TheV2ClientStoresAFileInThePrivateStorageAgainAndAgain()
        {
            var storage = new Evvovik.Api.AppServices.V2.Client.ServiceFacade(new Evvovik.Api.AppServices.V2.Client.AddressHelper(_server.AppServices.TrimEnd('/'))).PrivateStorage;
            var ns = "ns" + Guid.NewGuid().ToString("N");
            for (var i = 0; i < 4; i++)
            {
                storage.Save(ns, "a.txt", new MemoryStream(System.Text.Encoding.UTF8.GetBytes("stored " + i)));
            }

            using (var reader = new StreamReader(storage.Get(ns, "a.txt")))
            {
                Assert.Equal("stored 3", reader.ReadToEnd());
            }
        }

        /// <summary>
        /// A network device registered over V3's route without an image gets the network device icon, served at the icon
        /// address of its listing; an unknown device has no icon.
        /// </summary>
        [Fact]
        public void ANetworkDeviceRegisteredOverV3WithoutAnImageHasTheDefaultIcon()
        {
            var uid = "v3-" + Guid.NewGuid().ToString("N");
            var registration = Newtonsoft.Json.JsonConvert.SerializeObject(new Evvovik.Api.AppServices.V3.Types.Device.DeviceRegistrationInfo
            {
                Uid = uid, DisplayName = "V3 sensor", AcquisitionViewUrl = "http://localhost/acquire", DeviceStatusUrl = "http://localhost/status"
            });
            using (var client = new HttpClient())
            {
                var posted = client.PostAsync(_server.AppServices + "v3/deviceRegistration", new StringContent(registration, System.Text.Encoding.UTF8, "application/json")).Result;
                Assert.True(posted.IsSuccessStatusCode, posted.Content.ReadAsStringAsync().Result);
                var icon = client.GetAsync(_server.AppServices + $"v3/deviceRegistration/{uid}/icon").Result;
                Assert.Equal(HttpStatusCode.OK, icon.StatusCode);
                Assert.NotEmpty(icon.Content.ReadAsByteArrayAsync().Result);
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(_server.AppServices + "v3/deviceRegistration/unknown/icon").Result.StatusCode);
            }
        }

        /// <summary>
        /// The indication snippets of V3: each of the five lists holds its texts, also for a culture that has none of its own.
        /// </summary>
        [Fact]
        public void TheIndicationSnippetsHoldTheirTexts()
        {
            using (var client = new HttpClient())
            {
                foreach (var address in new[] { "v3/indication/snippet", "v3/indication/snippet?resourceCulture=de-DE" })
                {
                    var snippets = Newtonsoft.Json.Linq.JObject.Parse(client.GetStringAsync(_server.AppServices + address).Result);
                    var lists = snippets.Properties().Select(list => list.Value).ToList();
                    Assert.Equal(5, lists.Count);
                    Assert.All(lists, list => Assert.NotEmpty(list));
                }
            }
        }

        /// <summary>
        /// The patient list's index over the client's proxy of the hosted patient data service: a saved patient is counted
        /// under the initial of its last name.
        /// </summary>
        [Fact]
        public void ThePatientListsIndexCountsASavedPatientOverTheHostedService()
        {
            var patients = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService");
            var before = _server.Proxy<IPatientDataService>("patientDataService").GetInitialLetterCount(false);
            patients.Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Ida", LastName = "Xylo", BirthDate = new DateTime(1970, 1, 2) });

            var after = _server.Proxy<IPatientDataService>("patientDataService").GetInitialLetterCount(true);
            Assert.Equal((before.TryGetValue("X", out var count) ? count : 0) + 1, after["X"]);
        }

        /// <summary>
        /// External metadata that V2's metadata route stores for a patient is found, by the patient's guid, through the
        /// client's proxy of the hosted external metadata repository.
        /// </summary>
        [Fact]
        public void MetadataStoredOverV2IsFoundThroughTheHostedExternalMetadataRepository()
        {
            var patient = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService").Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Meta", LastName = "Data", BirthDate = new DateTime(1980, 5, 6) });
            using (var client = new HttpClient())
            {
                var put = client.PutAsync(_server.AppServices + $"v2/Patient/{patient.Guid:D}/metadata/ns/notes/a.txt", new StringContent("noted")).Result;
                Assert.Equal(HttpStatusCode.OK, put.StatusCode);
            }

            var repository = _server.Proxy<VelnoLin.Business.Model.Contracts.ExternalMetadata.IExternalMetadataRepository>("externalMetadataRepository");
            var found = new string[0];
            // The repository's index follows the share's folder events.
            for (var waited = 0; waited < 30 && found.Length == 0; waited++)
            {
                Thread.Sleep(waited == 0 ? 0 : 500);
                found = repository.FindAllPathsForTargets(new[] { patient.Guid });
            }

            Assert.Contains(patient.Guid.ToString("D"), Assert.Single(found), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A medium without a stored preview (its record saved over the hosted media data service, as the clients' data
        /// service client saves it) is served with the default preview by V2's and V1's media routes when the request
        /// names no format.
        /// </summary>
        [Fact]
        public void AMediaRequestWithoutAFormatGivesThePreview()
        {
            var patient = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService").Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Pia", LastName = "Preview", BirthDate = new DateTime(1985, 7, 8) });
            var descriptors = _server.Proxy<IMediaBaseDescriptorDataService>("mediaBaseDescriptorDataService");
            var descriptor = descriptors.Save(new MediaBaseDescriptorDto { LogicalName = "Preview-" + Guid.NewGuid().ToString("N"), Category = MediaCategory.RasterImage, IsDisplayable = true });
            var media = new VelnoLin.Data.MediaManagement.Client.MediaBaseDataServiceClient(new HttpClient { BaseAddress = new Uri(_server.DataServices) },
                new VelnoLin.Tools.Extensions.WebApi.Serialization.Protobuf.ProtobufSerializer(new VelnoLin.Common.Protobuf.ProtobufTypeModelProvider(ProtoBuf.Meta.RuntimeTypeModel.Create())));
            var guid = Guid.NewGuid();
            media.Save(new MediaBaseDto(descriptor) { Guid = guid, Name = "bitewing", PatientKey = patient.Key, RootNode = guid });

            using (var client = new HttpClient())
            {
                var listed = Assert.Single(Newtonsoft.Json.Linq.JArray.Parse(client.GetStringAsync(_server.AppServices + $"v2/patient/{patient.Guid:D}/media").Result));
                var hash = (long)listed["ContainerHash"];
                foreach (var address in new[] { $"v2/patient/{patient.Guid:D}/media/{guid:D}_{hash}", $"media?id={guid:D}&containerHash={hash}" })
                {
                    var answer = client.GetAsync(_server.AppServices + address).Result;
                    Assert.True(answer.IsSuccessStatusCode, address + ": " + answer.Content.ReadAsStringAsync().Result);
                    Assert.Equal("image/jpeg", answer.Content.Headers.ContentType.MediaType);
                    Assert.Equal(new byte[] { 0xFF, 0xD8 }, answer.Content.ReadAsByteArrayAsync().Result.Take(2));
                }
            }
        }

        /// <summary>
        /// Two clients of the server program, each with the notification sender or receiver that the client program's
        /// configuration registers in ClientServer (over the server's notification hub, below the app services' root) under
        /// the notification managers, the second with the patient event bridge: a patient that the first saves over the
        /// hosted data service (the server tells its clients) and a change that the first client publishes itself (to the
        /// server, which hands it on) reach the second client's bridge as its events.
        /// </summary>
        [Fact]
        public void ChangesAtOneClientReachTheEventsOfAnotherThroughTheServersNotificationHub()
        {
            var logger = LoggerService.GetInstance();
            var first = new NotificationSendingManager(new VelnoLin.Services.NotificationService.Client.NotificationSender(_server.AppServices, logger));
            var events = new VelnoLin.Tools.Extensions.Events.FenterixEventAggregator();
            var created = new System.Collections.Concurrent.BlockingCollection<Guid>();
            var updated = new System.Collections.Concurrent.BlockingCollection<Guid>();
            events.GetEvent<PatientCreatedEvent>().Subscribe(args => created.Add(args.PatientGuid), FenterixThreadOption.PublisherThread, true);
            events.GetEvent<PatientUpdatedEvent>().Subscribe(args => updated.Add(args.PatientGuid), FenterixThreadOption.PublisherThread, true);
            new PatientEventBridge(new NotificationReceivingManager(new VelnoLin.Services.NotificationService.Client.NotificationReceiver(_server.AppServices, logger)), events, null)
                .StartAsync().Wait();

            var patient = _server.Proxy<ILegacyPatientDataService>("legacyPatientDataService").Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = "Nora", LastName = "Hub", BirthDate = new DateTime(1980, 1, 2) });
            Assert.True(created.TryTake(out var createdGuid, TimeSpan.FromSeconds(60)));
            Assert.Equal(patient.Guid, createdGuid);

            first.PublishNotificationAsync(new PublishCrudNotificationRequest(new VelnoLin.Data.Notifications.Dto.V1.Patients.PatientNotification(null, new PatientCompactDto { Guid = patient.Guid, LastName = "Hub" }), CrudCategory.Update, patient.Guid)).Wait();
            Assert.True(updated.TryTake(out var updatedGuid, TimeSpan.FromSeconds(60)));
            Assert.Equal(patient.Guid, updatedGuid);
        }

        /// <summary>
        /// A client's notification connection to the server's hub that closes is started again, and again each time
        /// that it closes after that.
        /// </summary>
        [Fact]
        public void ANotificationConnectionThatClosesTwiceIsStartedAgainEachTime()
        {
            var receiver = new VelnoLin.Services.NotificationService.Client.NotificationReceiver(_server.AppServices, LoggerService.GetInstance());
            var connection = (Microsoft.AspNet.SignalR.Client.HubConnection)typeof(VelnoLin.Services.NotificationService.Client.SignalrProxy)
                .GetField("HubConnection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(receiver);
            for (var close = 0; close < 2; close++)
            {
                connection.Stop(TimeSpan.FromSeconds(1));
                var clock = Stopwatch.StartNew();
                while (!receiver.IsConnected && clock.Elapsed < TimeSpan.FromSeconds(60))
                    Thread.Sleep(100);
                Assert.True(receiver.IsConnected);
            }
        }

        /// <summary>
        /// The facade stubs of the server's other execution contexts come from the library itself, as the API
        /// configuration finds its own: the WorkServiceTask stub hands on the DS-Hub notification controller, and the
        /// server's execution context stays the container's.
        /// </summary>
        [Fact]
        public void TheStubsOfTheOtherServerContextsAreLoadedFromTheLibrary()
        {
            var container = new FenterixContainer(new UnityContainer());
            var registrar = new WebApiRegistrar();
            container.Fluent(c => c.RegisterSingletonInstance(registrar).SetRole<IWebApiRegistrar>().SetRole<IWebApiMetadata>());
            var server = new ModuleInitializationTests.TestExecutionContext { ExecutionContext = ModuleExecutionContext.Server, ModuleFilter = ModuleFilter.CreateAndConfigureBySection() };
            container.RegisterSingletonInstance<IExecutionContext>(server);

            new ServerProgramConfiguration(ModuleExecutionContext.WorkServiceTask).InitializeModules(container);

            Assert.Equal(new[] { "Evvovik.DSHub.Notifications.NotificationController" }, registrar.WebApiServiceHostInfos.Select(info => info.ControllerType.FullName));
            Assert.Same(server, container.Resolve<IExecutionContext>());
        }
    }

    /// <summary>
    /// The server program's container as its bootstrapper fills it (ServerProgram.CreateBootstrapper) under its App.config:
    /// each controller that its hosting serves (those that the facade stubs register with the Web API registrar, and the
    /// data services') and each WCF service that it hosts finds what its constructor takes registered, and so on down, as
    /// ClientContainerTests read it with Cecil (they are not built: some hold WPF types).
    /// </summary>
    [Collection("SQLite data layer")]
    public class ServerContainerTests
    {
        [Fact]
        public void EveryControllerAndServiceThatTheServerHostsFindsItsServicesRegistered()
        {
            // The database and share of the data layer's tests, named beside the test assembly, for the server's modules.
            ConstructedServicesTests.Program.UseTestDatabase();
            var domain = ClientContainerTests.ProgramDomain("VelnoLin.Services.Host");
            domain.DoCallBack(FindUnregistered);
            // The log that the server's App.config names beside the test assembly goes with the run.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VelnoLin.Services.Host.log"));
            Assert.Empty((string[])domain.GetData("failures"));
        }

        private static void FindUnregistered()
        {
            TestCertificates.EnsureDataEncryptionInstalled();
            StandaloneServerContainerTests.UseAssemblyResolverWithoutEntryAssembly();
            var bootstrapper = ServerProgram.CreateBootstrapper();
            bootstrapper.Run();
            var container = bootstrapper.Container;
            var library = Mono.Cecil.ModuleDefinition.ReadModule(typeof(FenterixBootstrapper).Assembly.Location);
            var registrations = new ClientContainerTests.Registrations();
            registrations.Read(container, library);
            // The hosting registers the app services' API explorer, which their entry points list.
            registrations.Add(typeof(System.Web.Http.Description.IApiExplorer).FullName, true);

            var hosts = container.Resolve<IServiceHostRegistrar>();
            var hosted = container.Resolve<IWebApiRegistrar>().WebApiServiceHostInfos.Select(info => library.GetType(info.ControllerType.FullName))
                .Concat(library.Types.Where(type => !type.IsAbstract && ClientContainerTests.BaseTypes(type).Any(t => t.FullName == typeof(DataServiceControllerBase<>).FullName)))
                .Concat(hosts.ServiceHostInfos.Concat(hosts.StreamingServiceHostInfos).Select(info => library.GetType(info.Metadata.ServiceInterfaceType.FullName)));
            var failures = hosted.SelectMany(type => registrations.Missing(type, true).Select(service => $"{service.Name}{service.Via} ({type.FullName})")).Distinct().ToArray();
            bootstrapper.Shutdown();
            AppDomain.CurrentDomain.SetData("failures", failures);
        }
    }
}
