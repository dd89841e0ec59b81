using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.Import.Utils;
using Evvovik.ImportModule.Helper;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.ImportModule
{
    /// <summary>
    /// Handles the files named on the command line. With the switch "/d" (as the Wrap&amp;Go handler starts the
    /// program for the folder of a Wrap&amp;Go medium) the files are gathered and stored at once, their patients taken
    /// from the media; otherwise they are added to the interactive import list.
    /// </summary>
    public class CommandLineInterpreter
    {
        private const string WrapAndGoSwitch = "/d";

        private readonly IFileImportList _fileImportList;
        private readonly IImportWorker _importWorker;
        private readonly ILogger _logger;
        private readonly IFenterixEventAggregator _eventAggregator;

        public CommandLineInterpreter(IFileImportList fileImportList, IImportWorker importWorker, ILoggerService loggerService, IFenterixEventAggregator eventAggregator)
        {
            _fileImportList = fileImportList;
            _importWorker = importWorker;
            _logger = loggerService.GetLogger(GetType());
            _eventAggregator = eventAggregator;
        }

        public void Execute(List<string> commandLineParts)
        {
            var paths = commandLineParts.Where(part => !string.Equals(part, WrapAndGoSwitch, System.StringComparison.OrdinalIgnoreCase)).ToArray();
            if (paths.Length == 0)
            {
                return;
            }

            var files = FileImportHelper.FlattenDirectories(paths).ToList();
            if (paths.Length < commandLineParts.Count)
            {
                _logger.Info($"Importing {files.Count} files of a Wrap&Go medium");
                _importWorker.QueueForGatherAndStorage(files, null, false, true, OnWrapAndGoImportFinished);
            }
            else
            {
                _fileImportList.AddItems(files.BuildStreamProviders());
            }
        }

        private void OnWrapAndGoImportFinished(IImportResult result)
        {
            var message = FileImportHelper.BuildImportFailedMessage(result);
            if (message == null)
            {
                return;
            }

            _logger.Error(message);
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(message, null));
        }
    }
}
