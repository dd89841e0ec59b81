using System;
using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.TypeMapping;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// The place that one item of the light desk (a frame's media or a placeholder, named by its Guid) must keep in
    /// the workspace. It is saved with the session in the light desk's list of constraints.
    /// </summary>
    public sealed class LayoutConstraint : ISessionPersistenceAware
    {
        [Mapper]
        private static GenericTypeMapper MetaDataMapper { get; } = new GenericTypeMapper();

        [MapperInitialization]
        private static void InitializeMapper()
        {
            MetaDataMapper.DefineMap<LayoutConstraint>(1, "Evvovik.Business.MediaDisplay.Contracts.LayoutConstraint")
                .Ctor(mo => new LayoutConstraint(mo.GetValue(i => i.ItemGuid), mo.GetValue(i => i.BoundingBox)))
                .Prop(i => i.ItemGuid)
                .Prop(i => i.BoundingBox);
        }

        public LayoutConstraint(Guid itemGuid, Rect boundingBox)
        {
            ItemGuid = itemGuid;
            BoundingBox = boundingBox;
        }

        public Guid ItemGuid { get; private set; }

        public Rect BoundingBox { get; }
        #region Implementation of ISessionPersistenceAware

        private Guid _backupGuid = Guid.Empty;

        /// <summary>
        /// The constraint's own identity within a session; it is stored with its workspace and has no storage key.
        /// </summary>
        public Guid Guid { get; private set; } = Guid.NewGuid();

        public IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
        {
            return new[] { this };
        }

        public void UpdateGuid(Guid newGuid)
        {
            _backupGuid = Guid;
            Guid = newGuid;
        }

        public void ResetGuid()
        {
            if (Guid.Empty == _backupGuid)
            {
                return;
            }

            Guid = _backupGuid;
            _backupGuid = Guid.Empty;
        }

        /// <summary>
        /// When a session is copied and its frames and placeholders get new Guids, the constraint follows its item.
        /// </summary>
        public void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map)
        {
            if (map.TryGetValue(ItemGuid, out var itemGuid))
            {
                ItemGuid = itemGuid;
            }
        }

        public void UpdateKey(int newKey)
        {
        }

        public void ResetKey()
        {
        }

        public void ClearKey()
        {
        }

        #endregion
    }
}
