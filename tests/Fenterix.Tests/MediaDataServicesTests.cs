using System;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The media frame data service over the NHibernate data repository on the SQLite database of
    /// <see cref="DataLayerSqliteTests"/>.
    /// </summary>
    [Collection("SQLite data layer")]
    public class MediaDataServicesTests
    {
        [Fact]
        public void TheFramesOfAWorkspaceAreFoundByItsKeyAndAKeyBelowOneIsRefused()
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var repository = new NHibernateDataRepository(sessionFactory, LoggerService.GetInstance());
            var now = new DateTime(2024, 3, 4, 5, 6, 7);
            var frame = new MediaFrameDto { Guid = Guid.NewGuid(), Title = "left", FrameTypeQualifiedName = "Frame" };
            var workspace = new MediaWorkspaceDto
            {
                Guid = Guid.NewGuid(), Title = "ws", WorkspaceType = "Default", CreationTimeStamp = now, LastModified = now,
                MediaFrameDtos = new[] { frame }.ToList()
            };
            var other = new MediaWorkspaceDto
            {
                Guid = Guid.NewGuid(), Title = "other", WorkspaceType = "Default", CreationTimeStamp = now, LastModified = now,
                MediaFrameDtos = new[] { new MediaFrameDto { Guid = Guid.NewGuid(), Title = "right", FrameTypeQualifiedName = "Frame" } }.ToList()
            };

            using (var session = sessionFactory.GetNewSession())
            using (var transaction = session.BeginTransaction())
            {
                session.Save(workspace);
                session.Save(other);
                transaction.Commit();
            }

            var service = new MediaFrameDataService(repository);
            var found = service.GetAllMediaFramesByWorkspaceId(workspace.Key, 0, 0, false);

            Assert.Equal(new[] { frame.Guid }, found.Select(it => it.Guid).ToArray());
            Assert.Equal(workspace.Key, found.Single().MediaWorkspaceId);
            Assert.ThrowsAny<Exception>(() => service.GetAllMediaFramesByWorkspaceId(0, 0, 0, false));
        }
    }
}
