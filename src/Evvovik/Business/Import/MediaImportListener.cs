using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Resources.Properties;
using Evvovik.Business.Import.Contracts;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.Import
{
    /// <summary>
    /// Aufgabe der Klasse ist es auf Import-Events lauschen und dann abzufragen, welche Medien importiert wurden.
    /// Danach wird die Medienanzeige gestartet.
    /// </summary>
    public class MediaImportListener
    {
        private readonly IMediaSummaryGateway _mediaSummaryGateway;

        private readonly IMediaSummaryContainerBuilder _containerBuilder;

        private readonly ILogger _logger;

        private readonly IDialogService _dialogService;

        private readonly IPatientManager _patientManager;

        private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;

        private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;

        private ImportLimitConfiguration _configuration;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaImportListener"/> class.
        /// </summary>
        /// <param name="loggerService">The logger service.</param>
        /// <param name="mediaSummaryGateway">The media name provider.</param>
        /// <param name="containerBuilder">The container builder.</param>
        /// <param name="categorizedConfiguration">The config dictionary.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="patientManager">The patient manager.</param>
        public MediaImportListener(ILoggerService loggerService, IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder containerBuilder, IFenterixCategorizedConfiguration categorizedConfiguration, IDialogService dialogService, IPatientManager patientManager, IMediaWorkspaceSelectionStrategies selectionStrategies, IImportFinishedRegistrar importFinishedRegistrar, OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow)
        {
            _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
            _selectionStrategies = selectionStrategies;
            _patientManager = patientManager;
            _dialogService = dialogService;
            _logger = loggerService.GetLogger(GetType());
            _mediaSummaryGateway = mediaSummaryGateway;
            _containerBuilder = containerBuilder;

            // Loaded once at construction; changes to the station's import limits take effect only
            // for a new listener.
            _configuration = categorizedConfiguration.LoadStationSpecificConfigurationFor<ImportLimitConfiguration>();

            // Registered with RegistrationOrder.Immediately (the first of the orders), so TryOpenMedia runs for every finished
            // import before the registrar's other handlers.
            importFinishedRegistrar.RegisterForImportFinished(TryOpenMedia, RegistrationOrder.Immediately);
            // The handle is never freed, so the listener stays reachable as long as the process
            // lives, and so does its import-finished registration.
            GCHandle.Alloc(this);
        }

        /// <summary>
        /// Probiert Medien zu öffnen, nachdem ein Import stattgefunden hat. Sortiert die Medien, Volumes fürs 64bit Viewing kriegen einen ganz besonderen Vorrang.
        /// 
        /// Bei Multimedien-Setups, wenn die Importierende Station nicht mit der Anzeigestation identisch ist (z. B. Import-Server), wird die Patienten-GUID verwendet, um die
        /// Medien besonders herauszuheben. Für den Sonderfall, dass der Patient aus irgend einem Grund das erste Medium in der Liste ist, wird hier zusätzlich nach den gefilterten
        /// Containern geprüft.
        /// </summary>
        private void TryOpenMedia(ImportInfo importInfo)
        {
            _logger.Debug($"{nameof(TryOpenMedia)} called with info {importInfo}");
            // Background imports never open media or ask the user.
            if (importInfo.WasBackgroundImport)
            {
                return;
            }

            List<IMediaSummaryContainer> volumeAndImageContainers = new List<IMediaSummaryContainer>();
            List<IMediaSummaryContainer> nonImageNonVolumeContainers = new List<IMediaSummaryContainer>();
            foreach (var tree in _containerBuilder.BuildTypedTree(_mediaSummaryGateway.GetSummarySet(importInfo.ImportedMedia)))
            {
                var medias = _containerBuilder.BuildContainer(tree).ToList();
                var numVolumes = medias.OfType<IVolumeContainer>().Count();
                // Once the volume list is full, a tree that contains any volume container is
                // skipped as a whole, including its non-volume containers.
                if (volumeAndImageContainers.Count == _configuration.MaxVolumeItemsCount && numVolumes > 0)
                {
                    //We don't have any more slots for image-derivates, but we have something container based, try to skip...
                    continue;
                }

                // Keeps only user-selectable containers that hold at least one summary whose Guid
                // was part of this import, so older media in the same tree are not shown.
                medias = medias.Where(it => it.IsSelectableByUser()).Where(it => it.GetContainingSummaries().Select(summary => summary.Guid).Intersect(importInfo.ImportedMedia).Any()).ToList();

                foreach (var mediaSummaryContainer in medias)
                {
                    if (mediaSummaryContainer is IVolumeContainer)
                    {
                        // Volumes are taken only in a 64-bit process; in a 32-bit process no
                        // volume container is ever added, and the MaxVolumeItemsCount check above
                        // can only match a limit of zero.
                        if (Environment.Is64BitProcess && volumeAndImageContainers.Count < _configuration.MaxVolumeItemsCount)
                        {
                            volumeAndImageContainers.Add(mediaSummaryContainer);
                        }
                    }
                    else
                    {
                        // Non-volume containers have their own limit, independent of the volume
                        // count; e.g. limits 2 and 5 give at most 2 volumes plus 5 others.
                        if (nonImageNonVolumeContainers.Count < _configuration.MaxNonVolumeItemsCount)
                        {
                            nonImageNonVolumeContainers.Add(mediaSummaryContainer);
                        }
                    }
                }
            }
            // Volumes come first so that they take precedence in the display order.
            List<IMediaSummaryContainer> outerList = volumeAndImageContainers.Concat(nonImageNonVolumeContainers).ToList();

            // When the import ran in a different logical context, the user is asked first instead
            // of having the media opened directly.
            OpenPatientAndShowMedia(outerList, !importInfo.IsLogicalImportContextIdentical);
        }

        private void OpenPatientAndShowMedia(IReadOnlyCollection<IMediaSummaryContainer> media, bool showOptionsDialog)
        {
            if (!media.Any())
            {
                return;
            }
            if (showOptionsDialog)
            {
                // With the options dialog, nothing is shown unless a patient is open and some
                // imported media belong to that patient.
                if (_patientManager.CurrentPatientModel == null)
                {
                    return;
                }

                var selectableMediaFromPatient =
                    media
                        .Where(it => it.Info.PatientGuid == _patientManager.CurrentPatientModel.Guid)
                        .ToList();

                if (!selectableMediaFromPatient.Any())
                {
                    return;
                }
                var yesOption = new Option(BasicResources.Yes);
                var noOption = new Option(BasicResources.No);
                var answer =
                    _dialogService.ShowOptionsDialog(new OptionsDialogData(ApplicationInfo.Product,
                        Resources.NewMediaPresent, new[] { yesOption, noOption }.ToList()));
                if (answer == yesOption)
                {
                    DisplayMedia(selectableMediaFromPatient);
                }
            }
            else
            {
                // Without the dialog, media of the open patient are preferred; otherwise the
                // patient of the first container is used, so media of only one patient are
                // displayed.
                IEnumerable<IMediaSummaryContainer> mediaToDisplay = Enumerable.Empty<IMediaSummaryContainer>();
                if (_patientManager.CurrentPatientModel != null)
                {
                    mediaToDisplay = media.Where(m => m.Info.PatientGuid == _patientManager.CurrentPatientModel.Guid);
                }

                if (!mediaToDisplay.Any())
                {
                    // media is non-empty here because of the check at the top, so First() cannot
                    // throw.
                    mediaToDisplay = media.Where(m => m.Info.PatientGuid == media.First().Info.PatientGuid);
                }

                DisplayMedia(mediaToDisplay);
            }
        }

        private void DisplayMedia(IEnumerable<IMediaSummaryContainer> filteredMediaBaseModels)
        {
            var displayMedia = new DisplayMediaPayload(filteredMediaBaseModels, _selectionStrategies.OpenThenCatalog);
            // The workflow decides whether this payload can be shown; if it cannot, the media are
            // silently not displayed.
            if (_openPatientAndShowMediaWorkflow.CanExecute(displayMedia))
                _openPatientAndShowMediaWorkflow.Execute(displayMedia);
        }
    }
}
