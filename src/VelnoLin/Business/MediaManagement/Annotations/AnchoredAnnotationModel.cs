/*
 * Describes an annotation attached to media by a list of anchors (each a 3D position plus a
 * normal) and a rotation, and registers how the mapper converts it. Version 1 maps the anchor list
 * and the rotation as ordinary list and property entries. Version 2 keeps the rotation as a
 * property but packs all anchors into one base64 binary value. Changes to the anchor list are
 * reported as a PropertyChanged for MediaAnchors through the list's change callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    public abstract class AnchoredAnnotationModel : 
        ColoredLineAnnotationModel, IAnchoredAnnotationModel
    {
        private readonly IBulkChangeCapableList<MediaAnchor> m_MediaAnchors;
        private Rotation m_Rotation;

        /// <summary>
        /// Runs both map definitions so the mapper knows version 1 and version 2 of this type.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
            DefineMapV2();
        }

        private static void DefineMapV1()
        {
            AnnotationModel.Mapper
                .DefineMap<AnchoredAnnotationModel>(1,
                    "VelnoLin.Business.Model.Annotations.AnchoredAnnotationModel", true)
                .List<MediaAnchor, MediaAnchor>(i => i.MediaAnchors)
                .Prop(i => i.Rotation);
        }

        private static void DefineMapV2()
        {
            AnnotationModel.Mapper
                .DefineMap<AnchoredAnnotationModel>(2,
                    "VelnoLin.Business.Model.Annotations.AnchoredAnnotationModel", false)
                .ActionFrom((anchoredAnnotationModel, meta) =>
                {
                    // The layout is an Int32 count, then six doubles per anchor in the order
                    // position X, Y, Z, then normal X, Y, Z, so each anchor takes 48 bytes; two
                    // anchors give 4 + 96 = 100 bytes, which encode to 136 base64 characters.
                    using (var writer = new BinaryWriter(new MemoryStream()))
                    {
                        writer.Write(anchoredAnnotationModel.MediaAnchors.Count);
                        foreach (var anchor in anchoredAnnotationModel.MediaAnchors)
                        {
                            writer.Write(anchor.Position.X);
                            writer.Write(anchor.Position.Y);
                            writer.Write(anchor.Position.Z);
                            writer.Write(anchor.Normal.X);
                            writer.Write(anchor.Normal.Y);
                            writer.Write(anchor.Normal.Z);
                        }

                        var base64String = Convert.ToBase64String(writer.BaseStream.ReadAllBytes());
                        meta.SetValue("MediaAnchorsBinary",
                            "VelnoLin.Business.Model.Annotations.AnchoredAnnotationModel", 2, base64String);
                    }
                })
                .ActionTo((meta, anchoredAnnotationModel) =>
                {
                    // Reads the values back in exactly the order they are written above, so any
                    // change to the write order has to be mirrored here.
                    var binaryData = meta.GetValue<string>("MediaAnchorsBinary");
                    byte[] data = Convert.FromBase64String(binaryData);
                    using (var reader = new BinaryReader(new MemoryStream(data)))
                    {
                        var count = reader.ReadInt32();
                        // Anchors are appended to whatever the list already holds, inside a single
                        // BeginBulkChange scope that is disposed after the last Add.
                        using (anchoredAnnotationModel.MediaAnchors.BeginBulkChange())
                        {
                            for (var i = 0; i < count; i++)
                            {
                                var position = new Point3D(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                                var normal = new Vector3D(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                                anchoredAnnotationModel.MediaAnchors.Add(new MediaAnchor(position, normal));
                            }
                        }
                    }
                })
                .Prop(i => i.Rotation);
        }

        protected AnchoredAnnotationModel(IEnumerable<MediaAnchor> anchors)
        {
            // The list calls MediaAnchor_ListChanged when it changes, and that method turns each
            // change into a PropertyChanged for MediaAnchors.
            m_MediaAnchors = new ChangeActionList<MediaAnchor>(MediaAnchor_ListChanged, anchors);
            // Starts unrotated, with all three angles zero.
            Rotation = new Rotation(0d, 0d, 0d);
        }

        /// <summary>
        /// Starts with no anchors; the user or the mapper adds them.
        /// </summary>
        protected AnchoredAnnotationModel()
            : this(Enumerable.Empty<MediaAnchor>())
        {
        }

        private void MediaAnchor_ListChanged()
        {
            RaisePropertyChanged(nameof(MediaAnchors));
        }

        public IBulkChangeCapableList<MediaAnchor> MediaAnchors => m_MediaAnchors;

        public Rotation Rotation
        {
            get => m_Rotation;
            // Stores the value without raising PropertyChanged, unlike changes to the anchor list.
            set
            {
                m_Rotation = value;
            }
        }
    }
}
