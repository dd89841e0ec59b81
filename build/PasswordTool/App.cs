using System;
using System.Windows;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Shell.Dialog;
using VelnoLin.Tools.Extensions.Logging;
using Evvovik.Sidexis.PasswordTool.ViewModels;

namespace Evvovik.Sidexis.PasswordTool
{
    /// <summary>
    /// The password tool (PasswordTool.exe): its main window over the view model of the three passwords, which takes
    /// the shell's options dialogs, the logger and the database descriptors of the hibernate configurations beside it.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            var databaseDescriptorReaderWriter = new DatabaseDescriptorReaderWriter();
            var viewModel = new MainWindowViewModel(
                new DialogServiceModel(() => new OptionsDialog(), () => new OptionsDialogViewModel()),
                LoggerService.GetInstance(),
                new DatabaseDescriptorManager(HibernateConfigurationLocator.Instance, databaseDescriptorReaderWriter, databaseDescriptorReaderWriter,
                    new DatabaseDescriptorProtector(DataEncryptor.Instance)));

            new App().Run(new MainWindow(viewModel));
        }
    }
}
