using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Evvovik.Business.HomeScreen;
using Evvovik.Business.PatientManagement;
using Evvovik.Business.Sidexis3GApp.Contracts.Settings;
using Evvovik.Business.SiteManagement;
using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.Export;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.EMailExport;
using Evvovik.Presentation.Export.RasterImageExport;
using Evvovik.Presentation.SiteManagement;
using Evvovik.RawDataEraser.Client;
using Evvovik.RawDataEraser.Client.ViewInterfaces;
using Evvovik.RawDataEraser.ServiceContracts;
using Evvovik.RawDataEraser.ServiceImplementation;
using Evvovik.SettingsExplorer.Client;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Client;
using Sidexis3G.Settings;
using VelnoLin.Api.NotificationService.V1;
using Microsoft.Win32;
using Mono.Cecil;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Services.Base;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.ServerPlugins;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The settings pages that the modules add to the settings explorer: what their view models edit is what the explorer
    /// saves, and what their views bind is what their view models hold. A page model that adds itself to a settings
    /// section (a WPF type) is made without its constructor, with what the constructor would set.
    /// </summary>
    [Collection("SQLite data layer")]
    public class SettingsPagesTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly ModuleDefinition Library = ExaminationViewsTests.Library;

        /// <summary>
        /// The default export profiles that the export module stores on a global configuration that holds none, read back
        /// from the share by another station's configuration: the folder export's default is the 2D profile and the e-mail
        /// export's the e-mail profile, which its model stores as the station's default.
        /// </summary>
        [Fact]
        public void TheDefaultExportProfilesAreTheFolderAndEMailExportsDefaults()
        {
            _ = MediaLayerTests.MediaShareFolder.Value;
            Configuration().StoreGlobalConfigurationFor(ExportProfilesConfiguration.CreateDefaultConfiguration());

            var station = Configuration();
            var profiles = station.LoadGlobalConfigurationFor<ExportProfilesConfiguration>().OutputProfiles;
            Assert.Equal(ProfileType.TwoD, new RasterImageExportConfigModel(station).DefaultOutputProfile.ProfileType);
            var email = new EMailExportConfigModel(station);

            Assert.Equal(ProfileType.Email, email.EMailExportConfigOptions.DefaultOutputProfile.ProfileType);
            Assert.Contains(profiles, p => p.Key == email.EMailExportConfigOptions.DefaultOutputProfile.Key);
            Assert.Equal(email.EMailExportConfigOptions.DefaultOutputProfile.Key, station.LoadStationSpecificConfigurationFor<EMailExportConfiguration>().DefaultOutputProfile.Key);
        }

        /// <summary>
        /// The export profiles page deletes only a profile that is no station's default (its delete command asks the model
        /// whether the profile is a default one): the e-mail export's default is one, and so is the folder export's, which
        /// a new station has stored none of (its first 2D profile); a profile added beside them is not.
        /// </summary>
        [Fact]
        public void TheExportProfilesPageKeepsTheEMailAndFolderExportsDefaultProfiles()
        {
            _ = MediaLayerTests.MediaShareFolder.Value;
            Configuration().StoreGlobalConfigurationFor(ExportProfilesConfiguration.CreateDefaultConfiguration());
            var station = Configuration();
            var page = (ExportProfilesConfigModel)FormatterServices.GetUninitializedObject(typeof(ExportProfilesConfigModel));
            typeof(ExportProfilesConfigModel).GetField("_fenterixConfiguration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, station);

            Assert.True(page.IsDefaultProfile(new EMailExportConfigModel(station).EMailExportConfigOptions.DefaultOutputProfile));
            Assert.True(page.IsDefaultProfile(new RasterImageExportConfigModel(station).DefaultOutputProfile));
            Assert.False(page.IsDefaultProfile(new OutputProfile { Key = -1, ProfileType = ProfileType.Email }));
        }

        /// <summary>
        /// A user added on the user page (its view model over the page's model, over the user manager of the database that
        /// the programs create), named and saved, is stored; removed and cancelled (the page reloaded), it is still stored
        /// after the page's next save; removed and saved, it is gone. The save tells the user list changed under
        /// the event the patient list's doctor list and the user manager's cache listen to.
        /// </summary>
        [Fact]
        public void AUserAddedOnTheUserPageIsStoredAndRemovedAgain()
        {
            var layer = new PatientLayer();
            var model = (UserSettingsConfigModel)FormatterServices.GetUninitializedObject(typeof(UserSettingsConfigModel));
            // The site's model holds a WPF image and cannot load here, so the page's reload reads no user (whose default
            // flag it would take from that model) and no site model; the rest goes to the user manager.
            var users = TiltHeadTests.StandIn<IUserManager>(call => call.MethodName == nameof(IUserManager.GetAllUsers)
                ? new System.Collections.Generic.List<IUserModel>() : call.MethodBase.Invoke(layer.UserManager, call.Args));
            foreach (var (field, value) in new (string, object)[] { ("_userManager", users), ("_eventAggregator", layer.Events),
                ("_siteManager", TiltHeadTests.StandIn<ISiteManager>(call => null)),
                ("_deletedUsers", new System.Collections.Generic.List<UserConfigurationItem>()) })
            {
                typeof(UserSettingsConfigModel).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(model, value);
            }

            typeof(UserSettingsConfigModel).GetProperty(nameof(model.UserConfigurationOptions)).SetValue(model, new UserConfiguration());
            model.Content = new Content(() => null, _ => model.SaveConfiguration(), _ => model.LoadConfiguration());
            var page = new UserSettingsConfigViewModel(layer.UserManager) { Model = model };

            page.AddUserCommand.Execute(null);
            var added = page.SelectedUser;
            added.FenterixUser.LastName = "Lovelace";
            Assert.True(model.Content.IsModified);
            var told = 0;
            layer.Events.GetEvent<VelnoLin.Business.UserManagement.Contracts.Events.UserListChangedEvent>().Subscribe(_ => told++, VelnoLin.Tools.Extensions.Events.Contracts.FenterixThreadOption.PublisherThread, true);
            model.SaveConfiguration();
            Assert.Equal("Lovelace", new PatientLayer().UserManager.GetUserModel(added.FenterixUser.Guid)?.LastName);
            Assert.Equal(1, told);

            page.SelectedUser = added;
            page.RemoveUserCommand.Execute(null);
            model.Content.Reset();
            model.SaveConfiguration();
            Assert.Equal("Lovelace", new PatientLayer().UserManager.GetUserModel(added.FenterixUser.Guid)?.LastName);

            // The reload read no user; the page lists the stored one again.
            model.AddUserConfigurationItem(added);
            page.SelectedUser = added;
            page.RemoveUserCommand.Execute(null);
            model.SaveConfiguration();
            Assert.Empty(model.UserConfigurationOptions.UserConfigurationItems);
            Assert.Null(new PatientLayer().UserManager.GetUserModel(added.FenterixUser.Guid));
        }

        /// <summary>
        /// The raw data eraser's schedule (hour, minute and day) set on its page's view model over the eraser service marks
        /// the page modified and is what the service, started anew over the stored settings, gives a new page after the save.
        /// </summary>
        [Fact]
        public void TheRawDataPagesScheduleIsSavedThroughTheEraserService()
        {
            var share = MediaLayerTests.RemovedWhenTheRunEnds(Path.Combine(Path.GetTempPath(), "fenterix-eraser-" + Guid.NewGuid().ToString("N")));
            Directory.CreateDirectory(Path.Combine(share, "Plugins"));
            Directory.CreateDirectory(Path.Combine(share, "Cache"));
            var factoryTypes = new[] { typeof(Evvovik.Api.RawDataEraser.V2.IRawDataEraserPluginFactory) };
            var plugins = new PluginRepository(LoggerService.GetInstance(), Path.Combine(share, "Plugins"), Path.Combine(share, "Cache"), factoryTypes);
            plugins.Startup();
            var factories = new FactoryRepository(plugins, factoryTypes, new System.Collections.Generic.Dictionary<Type, Func<object>>(), LoggerService.GetInstance().GetLogger("test"));
            var service = new RawDataEraserService(new RawDataEraserConfigurationStore(share), factories, null, LoggerService.GetInstance());
            var model = new PageModel();
            var page = new DeleteRawDataViewModel(service) { Model = model };
            page.LoadConfiguration();

            page.Frequency = DeletionInterval.Monthly;
            page.DayOfInterval = 15;
            page.TimeOfDayHour = 2;
            page.TimeOfDayMinute = 30;
            Assert.True(model.Content.IsModified);
            page.SaveConfiguration();

            var again = new DeleteRawDataViewModel(new RawDataEraserService(new RawDataEraserConfigurationStore(share), factories, null, LoggerService.GetInstance()))
                { Model = new PageModel() };
            again.LoadConfiguration();
            Assert.Equal(new[] { 15, 2, 30 }, new int[] { again.DayOfInterval, again.TimeOfDayHour, again.TimeOfDayMinute });
        }

        /// <summary>
        /// The pages' views bind what their view models hold (the e-mail options, the export profiles, the e-mail settings,
        /// the users, the raw data eraser with its categories), and the e-mail settings page is a category of the output
        /// section, whose content its model holds.
        /// </summary>
        [Fact]
        public void ThePagesBindWhatTheirViewModelsHold()
        {
            var pages = new (string View, string ViewModel, string[] Bound)[]
            {
                ("src/Evvovik/Presentation/Export/EMailExport/EMailExportOptionsView.xaml", "Evvovik.Presentation.Export.EMailExport.EMailExportOptionsViewModel", new[] { "Anonymize" }),
                ("src/Evvovik/Presentation/Export/ExportProfilesConfigView.xaml", "Evvovik.Presentation.Export.ExportProfilesConfigViewModel",
                    new[] { "ProfileList", "SelectedProfile", "ProfileTypes", "SelectedProfileType", "ProfileName", "ExportFormats", "SelectedExportFormat", "Anonymize",
                        "AddOutputProfileCommand", "DeleteOutputProfileCommand" }),
                ("src/Evvovik/Presentation/SiteManagement/UserSettingsConfigView.xaml", "Evvovik.Presentation.SiteManagement.UserSettingsConfigViewModel",
                    new[] { "SelectedUser", "AddUserCommand", "RemoveUserCommand" }),
                ("src/Evvovik/RawDataEraser/Client/DeleteRawDataView.xaml", "Evvovik.RawDataEraser.Client.DeleteRawDataViewModel",
                    new[] { "Frequency", "Categories", "TimeOfDayHour", "TimeOfDayMinute", "DayOfInterval", "GlobalInfoString" }),
            };
            foreach (var (view, viewModel, expected) in pages)
            {
                var document = XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, view));
                // The bindings of the page itself, not those of its item templates or of a part that binds another object.
                var bound = document.Descendants().Where(e => !e.Ancestors().Any(a => a.Name.LocalName == "DataTemplate" || a.Attribute("DataContext") != null))
                    .SelectMany(e => e.Attributes())
                    .Select(a => Regex.Match(a.Value, @"^\{Binding ([\w.]+)").Groups[1].Value.Split('.')[0]).Where(p => p.Length > 0).ToList();
                Assert.Empty(expected.Except(bound));
                var type = Library.GetType(viewModel);
                Assert.Empty(bound.Where(p => ClientContainerTests.BaseTypes(type).All(t => t.Properties.All(q => q.Name != p))));
            }

            var template = XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, "src/Evvovik/RawDataEraser/Client/DeleteRawDataView.xaml"))
                .Descendants(XName.Get("DataTemplate", Presentation)).Single().ToString();
            Assert.Contains("{Binding IsEnabled", template);
            Assert.Contains("{Binding EffectivePeroidInDays", template);

            var module = Library.GetType("Evvovik.Presentation.Export.ExportPresentationModule");
            Assert.Contains("EMailExportCategory", module.Methods.Single(m => m.Name == "OnInitialization").Body.Instructions.Select(i => i.Operand).OfType<string>());
            Assert.NotEmpty(ClientContainerTests.Calls(module, m => m.Name == "AddCategory" && m.DeclaringType.FullName == "VelnoLin.Shell.Contracts.Settings.ISection"));
            Assert.NotEmpty(ClientContainerTests.Calls(module, m => m.Name == "set_Content" && m.DeclaringType.Name == "EMailExportConfigModel"));
            Assert.NotEmpty(ClientContainerTests.Calls(module, m => m.Name == "CreateLayoutableView" && m is GenericInstanceMethod g
                && g.GenericArguments[0].Name == "IEMailExportConfigView"));
        }

        /// <summary>
        /// F1 in the settings explorer shows the help that the shown page registered: a page registers its help under its
        /// layoutable view's description, the full type name of the view that its content shows, and the explorer's F1
        /// command asks for that of the selected category's selected content.
        /// </summary>
        [Fact]
        public void F1InTheSettingsExplorerAsksForTheHelpThatTheShownPageRegistered()
        {
            var registered = new List<string>();
            var help = TiltHeadTests.StandIn<IHelpManager>(call => { registered.Add(((LayoutableView)call.Args[0]).Description); return null; });
            Content Page(Func<object> view) => new Content(() =>
            {
                var page = new LayoutableView(view(), ContextCategory.SettingsConfig, help);
                page.RegisterContextHelp("Help.chm", "Settings");
                return page.View;
            }, _ => { }, _ => { });
            var (station, global) = (Page(() => new StringBuilder()), Page(() => new UriBuilder()));
            var category = new CategoryViewModel(TiltHeadTests.StandIn<ICategory>(call =>
                call.MethodName == "get_StationSpecificContent" ? station : call.MethodName == "get_GlobalContent" ? (object)global : null));

            category.LazyInitialize();
            category.GlobalContentSelected = true;

            Assert.Equal(new[] { typeof(StringBuilder).FullName, typeof(UriBuilder).FullName }, registered);
            Assert.Equal(typeof(UriBuilder).FullName, category.HelpKey);
            var f1 = Library.GetType("Evvovik.SettingsExplorer.Client.SettingsExplorerController").NestedTypes.SelectMany(t => t.Methods)
                .Single(m => m.HasBody && m.Body.Instructions.Any(i => (i.Operand as MethodReference)?.Name == "ShowContextHelpItem"));
            Assert.Contains(f1.Body.Instructions, i => (i.Operand as MethodReference)?.Name == "get_HelpKey");
        }

        /// <summary>
        /// An edit of a reminder in place (the fields of the selected reminder) marks the page modified, as the site and
        /// user pages' edits do: each of its bindings notifies, and the page handles the notice.
        /// </summary>
        [Fact]
        public void AReminderEditedInPlaceMarksThePageModified()
        {
            var page = XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, "src/Evvovik/Presentation/HomeScreen/ReminderConfigurationView.xaml"));
            var editor = page.Descendants().Single(e => (string)e.Attribute("DataContext") == "{Binding SelectedReminder}");

            Assert.Equal("OnEdited", (string)editor.Attribute("Binding.SourceUpdated"));
            Assert.All(editor.Elements().SelectMany(e => e.Attributes()).Where(a => a.Value.StartsWith("{Binding")), a => Assert.Contains("NotifyOnSourceUpdated=True", a.Value));
            Assert.NotEmpty(ClientContainerTests.Calls(Library.GetType("Evvovik.Presentation.HomeScreen.ReminderConfigurationView"), m => m.Name == "set_IsModified"));
        }

        /// <summary>
        /// A reminder edited on the reminder page and cancelled (the explorer's Cancel reloads the page) is gone after the
        /// reload, and the page's next save stores the stored name, not the edit.
        /// </summary>
        [Fact]
        public void AReminderEditCancelledOnItsPageIsGoneAndNotStored()
        {
            _ = MediaLayerTests.MediaShareFolder.Value;
            var (page, _) = ReminderPage();
            page.ReminderList.Clear();
            page.AddReminder(new Reminder { Key = "Calibration", Name = "Calibration", ReminderDate = DateTime.Today });
            page.SaveConfiguration();

            page.ReminderList.Single(r => r.Key == "Calibration").Name = "Edited";
            typeof(ReminderConfigurationModel).GetMethod("LoadConfiguration", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
            Assert.Equal("Calibration", page.ReminderList.Single(r => r.Key == "Calibration").Name);

            page.SaveConfiguration();
            Assert.Equal("Calibration", Configuration().LoadGlobalConfigurationFor<ReminderConfiguration>().ReminderCollection.Single(r => r.Key == "Calibration").Name);
        }

        /// <summary>
        /// On a first start (no reminder stored) the home screen module's start-up stores the three default reminders and
        /// tells the clients, whose home screen (shown before) then reads them.
        /// </summary>
        [Fact]
        public void AFirstStartStoresTheDefaultRemindersAndTellsTheHomeScreen()
        {
            _ = MediaLayerTests.MediaShareFolder.Value;
            Configuration().StoreGlobalConfigurationFor(new ReminderConfiguration());
            var (page, informed) = ReminderPage();

            page.AddNeededRemindersIfNecessary();

            Assert.Equal(new[] { "ConstancyTest", "DataBackup", "MonitorConstancy" },
                Configuration().LoadGlobalConfigurationFor<ReminderConfiguration>().ReminderCollection.Select(r => r.Key).OrderBy(k => k));
            Assert.IsType<ReminderUpdatedNotification>(Assert.Single(informed));
        }

        /// <summary>
        /// A global configuration that nobody stored, once loaded (its default then sits in the cache), is still told as
        /// not stored, so that a start which stores the missing defaults (the export profiles, the legacy interfaces) stores them.
        /// </summary>
        [Fact]
        public void AGlobalConfigurationLoadedButNeverStoredIsToldAsNotStored()
        {
            _ = MediaLayerTests.MediaShareFolder.Value;
            var configuration = Configuration();

            Assert.NotNull(configuration.LoadGlobalConfigurationFor<LastUsedProgramConfiguration>());

            Assert.False(configuration.ExistsGlobalConfigurationFor<LastUsedProgramConfiguration>());
        }

        /// <summary>
        /// A user edited on the user page (its model writes into the user record that the user manager hands out) and not
        /// saved is gone when the manager lists the users again.
        /// </summary>
        [Fact]
        public void AnUnsavedUserEditIsGoneWhenTheUsersAreListedAgain()
        {
            var layer = new PatientLayer();
            var role = layer.RoleDataService.GetAll().FirstOrDefault(r => r.RoleName == "Doctor")
                ?? layer.RoleDataService.Save(new RoleDto { Guid = Guid.NewGuid(), RoleName = "Doctor", IsVisible = true });
            var stored = layer.UserDataService.Save(new UserDto { Guid = Guid.NewGuid(), FirstName = "Ada", LastName = "Byron", IsActive = true, IsVisible = true, Roles = new[] { role } });

            layer.UserManager.GetAllUsers().Single(user => user.Guid == stored.Guid).LastName = "Edited";

            Assert.Equal("Byron", layer.UserManager.GetAllUsers().Single(user => user.Guid == stored.Guid).LastName);
        }

        /// <summary>
        /// The patient card's last-media thresholds, loaded as their model loads them with nothing stored, are the three
        /// defaults, again when the second load takes them from the cache.
        /// </summary>
        [Fact]
        public void TheLastMediaThresholdsLoadAsTheThreeDefaults()
        {
            _ = MediaLayerTests.MediaShareFolder.Value;
            var model = new LastMediaConfigModel(Configuration());
            model.LoadConfiguration();

            Assert.Equal(new[] { "#FFCBF288", "#FFF7D281", "#FFE29898" }, model.LastMediaConfigOptions.ThresholdList.Select(t => t.Color));
        }

        /// <summary>
        /// The presentation page's projection box binds CephProjectionType before the layout manager gives the page's
        /// view model its model; the view model tells of it as the model is set, so the box shows the stored type.
        /// </summary>
        [Fact]
        public void ThePresentationPageShowsTheStoredCephProjection()
        {
            var page = new PresentationSettingsConfigViewModel();
            var told = new System.Collections.Generic.List<string>();
            page.PropertyChanged += (_, e) => told.Add(e.PropertyName);

            page.Model = TiltHeadTests.StandIn<IPresentationSettingsConfigModel>(call => CephProjectionType.AP);

            Assert.Contains(nameof(page.CephProjectionType), told);
            Assert.Equal(CephProjectionType.AP, page.CephProjectionType);
        }

        /// <summary>
        /// The reminder page's model over a configuration of the share, without the settings section (a WPF type) that its
        /// constructor adds it to, loaded as its constructor loads it; and what it informs the clients of.
        /// </summary>
        private static (ReminderConfigurationModel Page, System.Collections.Generic.List<object> Informed) ReminderPage()
        {
            var informed = new System.Collections.Generic.List<object>();
            var page = (ReminderConfigurationModel)FormatterServices.GetUninitializedObject(typeof(ReminderConfigurationModel));
            var changed = typeof(VelnoLin.Tools.Types.NotifyPropertyChangedBase).GetField("_propertyChanged", BindingFlags.NonPublic | BindingFlags.Instance);
            changed.SetValue(page, changed.FieldType.GetProperty("Empty").GetValue(null));
            typeof(ReminderConfigurationModel).GetField("_fenterixConfiguration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, Configuration());
            typeof(ReminderConfigurationModel).GetField("_notificationClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page,
                TiltHeadTests.StandIn<INotificationClient>(call =>
                {
                    if (call.MethodName == nameof(INotificationClient.Inform))
                        informed.Add(call.Args[0]);
                    return call.MethodName == "get_ClientGuid" ? (object)Guid.Empty : null;
                }));
            typeof(ReminderConfigurationModel).GetMethod("LoadConfiguration", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
            return (page, informed);
        }

        /// <summary>
        /// The language chosen on the language page and saved there (the user's LCID in the registry) is the client's UI
        /// language at its next start, which the page then shows as the current one.
        /// </summary>
        [Fact]
        public void TheLanguageSavedOnTheLanguagePageIsTheClientsAtItsNextStart()
        {
            var ui = CultureInfo.CurrentUICulture;
            var defaultUi = CultureInfo.DefaultThreadCurrentUICulture;
            var chosen = CultureInfo.GetCultureInfo(ui.Name == "fr-FR" ? "de-DE" : "fr-FR");
            var page = (LanguageSettingsConfigModel)FormatterServices.GetUninitializedObject(typeof(LanguageSettingsConfigModel));
            typeof(LanguageSettingsConfigModel).GetField("_logger", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, LoggerService.GetInstance().GetLogger("test"));
            page.SelectedUserLanguage = chosen;
            try
            {
                typeof(LanguageSettingsConfigModel).GetMethod("TrySaveCurrentCulture", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
                ClientMappings.ApplyUserLanguage();
                Assert.Equal(chosen, CultureInfo.CurrentUICulture);
                // Sidexis4.exe's Main applies it at the start.
                var main = ModuleDefinition.ReadModule(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../build/Sidexis4/bin/Debug/net48/Sidexis4.exe"))
                    .GetType("Evvovik.Sidexis.Client.App").Methods.Single(method => method.Name == "Main");
                Assert.Contains(main.Body.Instructions, i => (i.Operand as MethodReference)?.Name == nameof(ClientMappings.ApplyUserLanguage));
            }
            finally
            {
                CultureInfo.CurrentUICulture = ui;
                CultureInfo.DefaultThreadCurrentUICulture = defaultUi;
                Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evvovik\SIDEXIS4\Localize", true)?.DeleteValue("LCID", false);
            }
        }

        private static FenterixCategorizedConfiguration Configuration()
        {
            var chunks = new ChunkService(new ChunkFileRepository(new VirtualStorage(new MediaShare(), new VirtualStorageLocationProvider(), LoggerService.GetInstance())),
                LoggerService.GetInstance());
            return new FenterixCategorizedConfiguration(() => chunks, LoggerService.GetInstance(), new PathGenerator(LoggerService.GetInstance()),
                new CategorizedConfigurationSerializer(), null, new NotificationSendingManager(new StandaloneNotificationSender(new StandaloneNotificationReceiver())), new CachingHelper<IVersionableConfiguration>(), new CachingHelper<IVersionableConfiguration>(),
                new CachingHelper<IVersionableConfiguration>(), null);
        }

        /// <summary>The raw data page's model without the settings section (a WPF type) that it adds the page to.</summary>
        internal sealed class PageModel : IDeleteRawDataModel
        {
            public IContent Content { get; } = new Content(() => null, _ => { }, _ => { });

            public IDeleteRawDataViewModel ViewInstance { get; set; }
        }
    }
}
