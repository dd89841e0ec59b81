/*
 * Maps the editable monitor view models back to plain DirectoryMonitorConfiguration objects,
 * either one at a time or as a sequence. Each call builds a new configuration with its own
 * FileExtensions list. Later edits to the view model's observable collection therefore don't reach
 * a configuration that was already produced.
 */
using System.Linq;
using System.Collections.Generic;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    internal static class ConfigurationViewModelExtensions
    {
        public static DirectoryMonitorConfiguration ToDirectoryMonitorConfiguration(this DirectoryMonitorConfigurationViewModel viewModel)
        {
            return new DirectoryMonitorConfiguration
            {
                Guid = viewModel.Guid,
                Name = viewModel.Name,
                Directory = viewModel.Directory,
                Icon = viewModel.Icon,
                IncludeSubfolders = viewModel.IncludeSubfolders,
                DeleteSourceFiles = viewModel.DeleteSourceFiles,
                InteractiveAssociation = viewModel.InteractiveAssociation,
                FileExtensions = viewModel.FileExtensions.ToList()
            };
        }

        public static IEnumerable<DirectoryMonitorConfiguration> ToDirectoryMonitoringConfiguration(
                    this IEnumerable<DirectoryMonitorConfigurationViewModel> configurationViewModels)
        {
            // Select is lazy, so every enumeration of the result builds fresh configuration
            // objects from the view models' current state.
            return configurationViewModels.Select(vm => vm.ToDirectoryMonitorConfiguration());
        }
    }
}
