using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Evvovik.Exposure.Common.Viewsets;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Services.Viewsets;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The exposure server's start-up sync of the default viewset templates (DefaultTemplateSynchronizer) on the media
    /// share, with the media descriptors on the SQLite data layer. The icon of a descriptor that is still missing is
    /// rendered through a WPF view (ViewsetRenderer), which Mono lacks: here the descriptors stand already, as after an
    /// earlier start, so no renderer is handed in.
    /// </summary>
    [Collection("SQLite data layer")]
    public class TemplateSyncTests
    {
        /// <summary>
        /// A later start keeps the stored settings and the stored list, replaces a stored template of a default's
        /// descriptor with the default (a system template again) and keeps the user's own template as it is.
        /// </summary>
        [Fact]
        public void TheSyncReplacesStoredSystemTemplatesWithTheDefaultsAndKeepsTheUsersOwn()
        {
            _ = MediaLayerTests.MediaShareFolder.Value;
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var logger = LoggerService.GetInstance();
            var receiver = new StandaloneNotificationReceiver();
            var descriptors = new MediaBaseDescriptorManager(new MediaBaseDescriptorDataService(new NHibernateDataRepository(sessionFactory, logger),
                new NotificationManager(new NotificationRegistry(), receiver), new NotificationSendingManager(new StandaloneNotificationSender(receiver))), null, logger);
            foreach (var name in new[] { "Viewset.XRay2D.Intraoral.Bitewings", "Viewset.XRay2D.Intraoral.Anteriors" }.Where(name => descriptors.TryGetByLogicalName(name) == null))
                descriptors.SaveMediaBaseDescriptorModel(descriptors.CreateMediaBaseDescriptorModel(name, MediaCategory.Scan, MediaClassification.Dental, true, true, null, null, string.Empty));
            var chunks = new ChunkService(new ChunkFileRepository(new VirtualStorage(new MediaShare(), new VirtualStorageLocationProvider(), logger)), logger);
            chunks.SaveViewsetTemplateConfiguration(new ViewsetTemplateConfiguration
            {
                ExposureCountdownInSeconds = 9,
                ShowGuidanceImage = false,
                Templates = new List<ViewsetTemplateDto>
                {
                    new ViewsetTemplateDto { AssociatedMediaDescriptorName = "Viewset.User.Mine", ViewBoxes = { new ViewBoxDto { MediaDescriptorLogicalName = "XRay2D.Intraoral" } } },
                    new ViewsetTemplateDto { AssociatedMediaDescriptorName = "Viewset.XRay2D.Intraoral.Bitewings" }
                }
            });

            // The sync runs on an STA thread (its own when the caller's is not one); here the test's, so that a failure
            // reaches the test.
            Exception failure = null;
            var sta = new Thread(() => { try { new DefaultTemplateSynchronizer(chunks, null, descriptors).SynchronizeDefaultTemplates(); } catch (Exception e) { failure = e; } });
            sta.SetApartmentState(ApartmentState.STA);
            sta.Start();
            Assert.True(sta.Join(TimeSpan.FromMinutes(2)));
            Assert.Null(failure);

            var synced = chunks.LoadViewsetTemplateConfiguration();
            Assert.Equal(9, synced.ExposureCountdownInSeconds);
            Assert.False(synced.ShowGuidanceImage);
            Assert.Equal(new[] { "Viewset.User.Mine", "Viewset.XRay2D.Intraoral.Bitewings" }, synced.Templates.Select(template => template.AssociatedMediaDescriptorName));
            Assert.Equal(new[] { false, true }, synced.Templates.Select(template => template.IsSystemTemplate));
            Assert.Single(synced.Templates[0].ViewBoxes);
            Assert.NotEmpty(synced.Templates[1].ViewBoxes);
        }
    }
}
