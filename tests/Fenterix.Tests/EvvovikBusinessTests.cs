using System;
using System.Linq;
using Evvovik.Business.MediaRelocation.Server;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The Evvovik business modules and their shared business code, through the classes as the modules register them.
    /// </summary>
    [Collection("SQLite data layer")]
    public class EvvovikBusinessTests
    {
        /// <summary>
        /// The server's "mediaMigration" service, as the relocation server module creates it, on the SQLite database:
        /// once the files of an outsourced tree are back, the whole tree loses its outsourcing marks.
        /// </summary>
        [Fact]
        public void TheMigrationServiceMarksAnOutsourcedMediaTreeAsBackOnTheShare()
        {
            var (torreTix, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var now = new DateTime(2023, 5, 6, 7, 8, 9);
            var descriptor = new MediaBaseDescriptorDto
            {
                LogicalName = "XRay2D.Outsourced", Category = MediaCategory.RasterImage, ClassicTakeType = "IO"
            };
            MediaBaseDto Outsourced(Guid root, Guid? parent) => new MediaBaseDto
            {
                Guid = parent == null ? root : Guid.NewGuid(), RootNode = root, Parent = parent, Descriptor = descriptor, CreationTimeStamp = now,
                InsertionTimeStamp = now, OutsourcedDate = now, OutsourcingType = "XG", OutsourcingVolume = "sdx3",
                OutsourcedFile = "img01.dat", OutsourcedLocation = @"E:\SIDEXIS_DATA"
            };
            var rootGuid = Guid.NewGuid();
            var root = Outsourced(rootGuid, null);
            var child = Outsourced(rootGuid, rootGuid);
            using (var session = torreTix.GetNewSession())
            using (var transaction = session.BeginTransaction())
            {
                session.Save(descriptor);
                session.Save(root);
                session.Save(child);
                transaction.Commit();
            }

            var service = new OutsourcedMediaMigrationDataService(torreTix, System.IO.Path.GetTempPath(), LoggerService.GetInstance());
            service.Migrate(rootGuid);

            using (var session = torreTix.GetNewSession())
            {
                var tree = session.QueryOver<MediaBaseDto>().Where(m => m.RootNode == rootGuid).List();
                Assert.Equal(2, tree.Count);
                Assert.All(tree, m => Assert.Equal(new[] { "-", "-", "-", "-" },
                    new[] { m.OutsourcingType, m.OutsourcingVolume, m.OutsourcedFile, m.OutsourcedLocation }));
                Assert.All(tree, m => Assert.Null(m.OutsourcedDate));
            }
            Assert.Throws<FenterixReadException>(() => service.Migrate(Guid.NewGuid()));
            Assert.Throws<FenterixInvalidArgumentException>(() => service.Migrate(Guid.Empty));
        }
    }
}
