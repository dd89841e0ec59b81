using System;
using System.Windows;
using VelnoLin.Tools.TypeMapping;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// The place that one item of the light desk (a frame's media or a placeholder, named by its Guid) must keep in
    /// the workspace. It is saved with the session in the light desk's list of constraints.
    /// </summary>
    public sealed class LayoutConstraint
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

        public Guid ItemGuid { get; }

        public Rect BoundingBox { get; }
    }
}
