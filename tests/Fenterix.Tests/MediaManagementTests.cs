using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Evvovik.Business.MediaManagement;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Types;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.PatientManagement.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    public class MediaManagementTests
    {
        /// <summary>
        /// The stored summary of one media node, as the media manager reads it before it loads models.
        /// </summary>
        internal sealed class Summary : IMediaSummary
        {
            public Summary(Guid guid, Guid rootGuid, Guid? parentGuid)
            {
                Guid = guid;
                RootGuid = rootGuid;
                ParentGuid = parentGuid;
            }

            /// <summary>
            /// A medium of its own (a root): its preview and whether it is outsourced.
            /// </summary>
            public Summary(string previewImagePath, bool isOutsourced)
                : this(Guid.NewGuid(), Guid.Empty, null)
            {
                RootGuid = Guid;
                PreviewImagePath = previewImagePath;
                IsOutsourced = isOutsourced;
            }

            public int Id => 0;
            public Guid Guid { get; }
            public Guid RootGuid { get; }
            public Guid? ParentGuid { get; }
            public Guid? PatientGuid => null;
            public Guid? OrderGuid => null;
            public string Name => Guid.ToString();
            public bool IsInitial => false;
            public bool? WasCreatedOnSite => null;
            public DateTime CreationTimeStamp => DateTime.MinValue;
            public DateTime InsertionTimeStamp => DateTime.MinValue;
            public DateTime? LatestUseDateTime => null;
            public string PreviewImagePath { get; }
            public string ImportHash => null;
            public bool IsOutsourced { get; }
            public bool IsDeleted => false;
            public bool IsHidden => false;
            public bool IsMediaTypeRegistered => true;
            public ClassicRegionCollection AnatomicRegionLight => null;
            public IMediaBaseDescriptorModel MediaDescriptor => null;
            public DateTime? MediaModified => null;
            public MediaState State => default;
            public bool? IsReimport => null;
            public OutsourcingInfo GetOutsourcingInfo() => null;
            public IPatientInfo TryGetPatient() => null;
        }

        /// <summary>A work area view whose view model takes media, as the compare desk's does.</summary>
        private sealed class Desk : IDataTarget<IMediaSummaryContainer>
        {
            public readonly List<IMediaSummaryContainer> Offered = new List<IMediaSummaryContainer>();
            public bool CanAdd(IEnumerable<IMediaSummaryContainer> items) { Offered.AddRange(items); return false; }
            public void Add(IEnumerable<IMediaSummaryContainer> items) { }
        }

        private sealed class DeskView : IView<Desk>
        {
            public Desk ViewModel { get; set; }
        }

        /// <summary>
        /// The media gallery (Evvovik.Business.MediaManagement) stands beside a screen whose view model takes media (its visibility controller reads
        /// the view's view model); an item activated in it goes to that view model, where the screen's view is no data
        /// target.
        /// </summary>
        [Fact]
        public void TheGalleryHandsMediaToTheViewModelOfTheScreenBesideIt()
        {
            var desk = new Desk();
            var gallery = GalleryBeside(new LayoutableView(new DeskView { ViewModel = desk }, ContextCategory.All));
            var medium = TiltHeadTests.StandIn<IMediaSummaryContainer>(call => null);

            Assert.True(gallery.CanDisplayMedia());
            gallery.DisplayMedia(new[] { medium });
            Assert.Equal(new[] { medium }, desk.Offered);
        }

        private sealed class LightDeskView : ILightDeskWorkspaceView
        {
            public ILightDeskWorkspaceViewModel ViewModel { get; set; }
        }

        /// <summary>
        /// Beside the light desk (Evvovik.Presentation.MediaDisplay's view of the contract ILightDeskWorkspaceViewModel) the gallery's lookup finds the
        /// desk's view model as the data target, so the gallery stands there and an item opened from it is offered to the desk.
        /// </summary>
        [Fact]
        public void TheGalleryHandsMediaToTheLightDesk()
        {
            var offered = new List<object>();
            var desk = TiltHeadTests.StandIn<ILightDeskWorkspaceViewModel>(call =>
            {
                offered.Add(call.MethodName == nameof(ILightDeskWorkspaceViewModel.CanAdd) ? call.Args[0] : call.MethodName);
                return false;
            });
            var gallery = GalleryBeside(new LayoutableView(new LightDeskView { ViewModel = desk }, ContextCategory.All));
            var media = new[] { TiltHeadTests.StandIn<IMediaSummaryContainer>(call => null) };

            Assert.True(gallery.CanDisplayMedia());
            gallery.DisplayMedia(media);
            Assert.Equal(new object[] { media }, offered);
        }

        private static MediaGalleryModel GalleryBeside(LayoutableView shown) =>
            new MediaGalleryModel(TiltHeadTests.StandIn<IPatientManager>(call => null), null, null, new FenterixEventAggregator(),
                null, null, TiltHeadTests.StandIn<INotificationClient>(call => null), null,
                TiltHeadTests.StandIn<ILayoutManager>(call => call.MethodName == "get_CurrentWorkspace" ? shown : null),
                null, LoggerService.GetInstance(), new TimeoutRunnerFactory());

        /// <summary>
        /// Entering the examination reloads the gallery's list where media changed meanwhile (media insourced while no
        /// patient is open, so the list stays marked changed), on a 64-bit system too.
        /// </summary>
        [Fact]
        public void EnteringTheExaminationReloadsAChangedGallery()
        {
            var handlers = new List<Delegate>();
            var examination = new ExaminationWorkflowStep(null, null);
            var gallery = new MediaGalleryModel(TiltHeadTests.StandIn<IPatientManager>(call => null), null, null, new FenterixEventAggregator(),
                null, null, TiltHeadTests.StandIn<INotificationClient>(call => { handlers.Add((Delegate)call.Args[0]); return null; }),
                TiltHeadTests.StandIn<IWorkflowManager>(call => examination), null, null, LoggerService.GetInstance(), new TimeoutRunnerFactory());
            var loads = new SemaphoreSlim(0);
            gallery.MediaSummaryListChanged += () => loads.Release();

            handlers[0].DynamicInvoke(new object[] { null });
            Assert.True(loads.Wait(5000));
            new FenterixEventAggregator().GetEvent<LayoutEvents.WorkspaceChangedEvent>().Publish(new LayoutableView(new DeskView(), ContextCategory.All));
            Assert.True(loads.Wait(5000));
        }

        [Fact]
        public void SummariesBecomeOneTreePerRootWithParentsBeforeChildren()
        {
            var root = Guid.NewGuid();
            var volume = new Summary(root, root, null);
            var panorama = new Summary(Guid.NewGuid(), root, root);
            var scan = new Summary(Guid.NewGuid(), root, panorama.Guid);
            var otherRoot = Guid.NewGuid();
            var image = new Summary(otherRoot, otherRoot, null);

            // Listed children first and one twice: the tree neither depends on the order nor repeats a node.
            var trees = new IMediaSummary[] { scan, panorama, image, volume, scan }.BuildTree().ToList();

            Assert.Equal(2, trees.Count);
            var volumeTree = trees.Single(tree => tree.MediaSummary == volume);
            Assert.Same(volumeTree, volumeTree.Root);
            Assert.Equal(new IMediaSummary[] { volume, panorama, scan }, volumeTree.Flatten().Unbox());

            var scanNode = volumeTree.Flatten().Single(node => node.MediaSummary == scan);
            Assert.Same(volumeTree, scanNode.Root);
            Assert.Same(panorama, scanNode.Parent.MediaSummary);
            Assert.True(volumeTree.IsDescendantOrSelf(scan));
            Assert.False(volumeTree.IsDescendantOrSelf(image));
        }

        [Fact]
        public void ATreeWithAMissingParentOrRootIsLeftOutWhole()
        {
            var root = Guid.NewGuid();
            var volume = new Summary(root, root, null);
            var panorama = new Summary(Guid.NewGuid(), root, root);
            // Its parent was never stored: the summaries of its root are broken, the volume included.
            var orphan = new Summary(Guid.NewGuid(), root, Guid.NewGuid());
            var otherRoot = Guid.NewGuid();
            var image = new Summary(otherRoot, otherRoot, null);
            // Its root is not among the summaries.
            var stray = new Summary(Guid.NewGuid(), Guid.NewGuid(), null);

            var trees = new IMediaSummary[] { volume, panorama, orphan, image, stray }.BuildTree().ToList();

            Assert.Equal(new IMediaSummary[] { image }, trees.Select(tree => tree.MediaSummary));
            Assert.Empty(trees.Single().Children);
        }

        /// <summary>
        /// A media workspace template file (TemplateParser) whose wrap panel names its series, as a single item does, and
        /// the most items it shows: the template is read with the panel's limit, instead of the series id being read as
        /// that limit and a series id that is no number making the whole file's parse fail.
        /// </summary>
        [Fact]
        public void AWrapPanelOfATemplateKeepsItsLimitBesideItsSeriesId()
        {
            var path = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(path, "<Templates><MediaWorkspaceTemplate name=\"t\"><DataSource><DataViews>" +
                "<WrapPanelLayout x=\"0\" y=\"0\" width=\"1\" height=\"1\" seriesID=\"1.2.840.1\" max=\"4\"/></DataViews></DataSource></MediaWorkspaceTemplate></Templates>");
            try
            {
                var templates = new VelnoLin.Business.MediaManagement.MediaParser.TemplateParser(LoggerService.GetInstance()).Parse(path);

                Assert.Equal(4, templates?.MediaWorkspaceTemplates.Single().DataSource.Single().DataViews.WrapPanelLayouts.Single().Max);
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }
    }
}
