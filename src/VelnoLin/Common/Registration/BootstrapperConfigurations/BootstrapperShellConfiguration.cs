/*
 * Registers the shell, dialog, layout, tools-area, user-input, media and image-cache services with
 * the container, then starts the preview image cache once the container is initialized. Several
 * registrations bind one implementation type to more than one role through the fluent API, so
 * those services can be requested by either interface. InitializeComponents resolves types
 * registered in ConfigureContainer, so those registrations must already exist when it runs.
 */
using VelnoLin.Business.MediaManagement;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.ToolsArea;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.Dialog;
using VelnoLin.Shell.Layout;
using VelnoLin.Shell.ToolsArea;
using VelnoLin.Shell.UserInput;
using VelnoLin.Tools.Extensions.Container.Contracts;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Presentation.Shell.Contracts;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    public class BootstrapperShellConfiguration : FenterixBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IFenterixContainer container)
        {

            // A single WpfAppClosable wraps the current WPF Application and is registered as the
            // instance for both IAppClosable and IPatientClosable, so both interfaces resolve to
            // this same object.
            var wpfAppClosable = new WpfAppClosable(Application.Current);
            container.RegisterSingletonInstance<IAppClosable>(wpfAppClosable);
            container.RegisterSingletonInstance<IPatientClosable>(wpfAppClosable);

            

            container
                .RegisterSingletonInstance<IShell, VelnoLin.Presentation.Shell.Shell>();
            container.Register<VelnoLin.Business.MediaManagement.Contracts.Locking.IMediaLockHelper, VelnoLin.Shell.ClientMediaLockHelper>();
            container
                .RegisterSingletonInstance<PreviewImageCacheController, PreviewImageCacheController>();
            
            
            container.Fluent(c =>
                c.RegisterType<OpenMediaModel>().SetRole<IOpenMediaModel>()
            );

            // LayoutInfoProvider is registered under two roles, ILayoutInfoProvider and
            // ILayoutSink, and marked Singleton.
            container.Fluent(c => c.RegisterType<LayoutInfoProvider>().SetRole<ILayoutInfoProvider>().SetRole<ILayoutSink>().Singleton());

            container.Fluent(c =>
                c.RegisterType<ImageRepository>()
                    .SetRole<IImageRepository>()
                    .SetRole<IImageRepoCacheController>()
                    .Singleton());
            
            // The concrete AboutDialogRegistrar is also set as a role, so it can be resolved by
            // its class as well as by IAboutDialogRegistrar.
            container.Fluent(c => c
                .RegisterType<AboutDialogRegistrar>()
                .SetRole<IAboutDialogRegistrar>()
                .SetRole<AboutDialogRegistrar>()
                .Singleton());

            container.Fluent(c =>
                c.RegisterType<ToolsAreaRegistrar>()
                    .SetRole<IToolsAreaRegistrar>()
                    .SetRole<IToolsAreaRepository>()
                    .Singleton()
            );
            
            container.Fluent(c =>
                c.RegisterType<UserInputController>()
                    .SetRole<IUserInputController>()
                    .SetRole<UserInputController>()
                    .Singleton()
            );
            
            container.Register<IDialogService, DialogServiceModel>();
            container.Register<IOptionsDialog, OptionsDialog>();
            container.Register<IOptionsDialogViewModel, OptionsDialogViewModel>();
            container.Register<OpenMediaViewModel>();
        }

        public override void InitializeComponents(IFenterixContainer container)
        {
            // The base initialization runs before the cache controller is started.
            base.InitializeComponents(container);
            // Resolving the controller returns the singleton registered above, which is then
            // started.
            container.Resolve<PreviewImageCacheController>().Start();
            container.Resolve<IAppClosable>();
        }
    }
}
