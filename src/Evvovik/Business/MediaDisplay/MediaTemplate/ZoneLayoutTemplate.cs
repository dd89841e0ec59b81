/*
 * Places media frames on a workspace of a given size by stacking horizontal zones of equal height
 * from the top down. ClassifyFrames puts each frame into exactly one bucket: constrained, OPG,
 * ceph, tsa, grouped x-rays, bitewings, sequences, exposures or volumes. It returns the number of
 * zones, and dividing the workspace height by that number gives each zone's height. Layout then
 * fills the zones in a fixed order and advances a shared y position only past buckets that hold
 * items. Frames that had no size are then adapted, and PostAdaptionLayout classifies the same
 * frames again to rearrange the later zones around their new sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    /// <summary>
    /// Stateless between calls: each Layout call builds its own buckets and writes positions and
    /// sizes directly onto the frame and placeholder models it is given.
    /// </summary>
    public class ZoneLayoutTemplate : IZoneLayoutTemplate
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Passed to ArrangeAnatomicGroups, but only its Xray branch reads the flag and calls
        /// OptimizeSpace. Bitewings are always arranged with it off.
        /// </summary>
        private readonly bool _optimizeFreeSpace;

        public ZoneLayoutTemplate(ILoggerService loggerService, bool optimizeFreeSpace)
        {
            _logger = loggerService.GetLogger(GetType());
            _optimizeFreeSpace = optimizeFreeSpace;
        }

        public bool OptimizeFreeSpace
        {
            get { return _optimizeFreeSpace; }
        }

        #region ILightDeskLayoutTemplate
        /// <summary>
        /// With no placeholders and no constraints, no constrained zone is counted, so layout
        /// starts with the OPG zone at y = 0.
        /// </summary>
        public void Layout(IEnumerable<IMediaFrameModel> list, Size size)
        {
            Layout(list, Enumerable.Empty<IPlaceholderModel>(), Enumerable.Empty<LayoutConstraint>(), size);
        }

        /// <summary>
        /// Runs in three stages: classify and count zones, place every bucket zone by zone, then
        /// adapt zero-size frames and run PostAdaptionLayout. The second pass depends on the sizes
        /// set by the first, so the order of these stages matters.
        /// </summary>
        public void Layout(IEnumerable<IMediaFrameModel> list, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> constraints, System.Windows.Size size)
        {
            _logger.Debug("Start to apply zone layout for size " + size);
            var framesWithLayoutConstraints = new List<IMediaFrameModel>();
            var placeholdersWithLayoutConstraints = new List<IPlaceholderModel>();
            var opgs = new List<IMediaFrameModel>();
            var ceph = new List<IMediaFrameModel>();
            var tsa = new List<IMediaFrameModel>();
            var itemsDefaultLayout = new MediaBaseTimeCollection<OralCavityGroup>();
            var photos = new MediaBaseTimeCollection<OralCavityGroup>();
            var bitewings = new MediaBaseTimeCollection<OralCavityGroup>();
            var anatomicRegionGroups = new MediaBaseAnatomicCollection();
            var exposures = new List<IMediaFrameModel>();
            var volumes = new List<IMediaFrameModel>();
            // The inputs are materialised once because ClassifyFrames, the zero-size filter and
            // PostAdaptionLayout each enumerate them again.
            var frameList = list.ToList();
            var constraintList = constraints as IList<LayoutConstraint> ?? constraints.ToList();
            var placeholderList = placeholders as IList<IPlaceholderModel> ?? placeholders.ToList();

            int zonesCount = ClassifyFrames(
                frameList,
                placeholderList,
                constraintList,
                framesWithLayoutConstraints,
                placeholdersWithLayoutConstraints,
                opgs,
                ceph,
                tsa,
                bitewings,
                photos,
                anatomicRegionGroups,
                itemsDefaultLayout,
                exposures,
                volumes);
            _logger.Debug("Zone count: " + zonesCount);

            // With no zones there is no zone height to compute, so nothing is placed; placeholders
            // without a matching constraint never create a zone on their own.
            if (zonesCount == 0)
            {
                // ClassifyFrames sends each frame to some bucket (unmatched classifications fall
                // to exposures), so zero zones is expected only for an empty frame list.
                Assertion.IsTrue(frameList.Count == 0, "Each frame is expected to be assigned to a zone");
                return;
            }

            // Taken before any sizing, so this set also holds frames that LayoutItemsRow later
            // gives a slot size. Constrained frames are left out because
            // LayoutFramesWithConstraints sizes and adapts them itself.
            var zerosizeItems = new HashSet<IMediaFrameModel>(
                    frameList.Except(framesWithLayoutConstraints)
                        .Where(frame => frame.Width.AlmostEqual(0) || frame.Height.AlmostEqual(0)));
            
            _logger.Debug("Items sorted by time");
            // MediaBaseTimeComparer orders newest first, so the newest item takes the leftmost
            // slot of each row.
            opgs.Sort(new MediaBaseTimeComparer());
            ceph.Sort(new MediaBaseTimeComparer());
            tsa.Sort(new MediaBaseTimeComparer());
            volumes.Sort(new MediaBaseTimeComparer());
            exposures.Sort(new MediaBaseTimeComparer());
            // Every zone gets the same share of the height; for example, 900 units over 3 zones
            // gives zones starting at 0, 300 and 600.
            double zoneHeight = size.Height / zonesCount;
            double zoneStartYPosition = 0;

            LayoutFramesWithConstraints(
                framesWithLayoutConstraints,
                placeholdersWithLayoutConstraints,
                constraintList,
                zoneStartYPosition,
                zoneHeight,
                size.Width);
            // Each advance mirrors one increment in ClassifyFrames, so y steps past a bucket only
            // when that bucket was counted as a zone.
            if (framesWithLayoutConstraints.Count > 0 || placeholdersWithLayoutConstraints.Count > 0)
            {
                zoneStartYPosition += zoneHeight;
            }
            LayoutItemsRow(opgs, zoneStartYPosition, zoneHeight, size.Width);
            if (opgs.Count > 0)
            {
                zoneStartYPosition += zoneHeight;
            }
            // Runs after LayoutItemsRow so the widths it sums are the scaled ones. It replaces the
            // slot X values and packs the OPGs edge to edge, centred as one block.
            SetHorizontalAlignmentCenter(opgs, size.Width);
            LayoutItemsRow(ceph, zoneStartYPosition, zoneHeight, size.Width);
            if (ceph.Count > 0)
            {
                zoneStartYPosition += zoneHeight;
            }
            // The collection passed by ref lets ArrangeAnatomicGroups move y down by one zone
            // height for each time group it lays out.
            ArrangeAnatomicGroups(
                itemsDefaultLayout,
                ref zoneStartYPosition,
                zoneHeight,
                size.Width,
                AnatomicLayout.Xray,
                OptimizeFreeSpace);
            LayoutItemsRow(tsa, zoneStartYPosition, zoneHeight, size.Width);
            if (tsa.Count > 0)
            {
                zoneStartYPosition += zoneHeight;
            }
            ArrangeAnatomicGroups(
                photos,
                ref zoneStartYPosition,
                zoneHeight,
                size.Width,
                AnatomicLayout.PhotoStatus,
                OptimizeFreeSpace);
            ArrangeAnatomicGroups(
                bitewings,
                ref zoneStartYPosition,
                zoneHeight,
                size.Width,
                AnatomicLayout.Bitewing,
                optimizeSpace: false);

            // Each generated group becomes its own row and takes a full zone height.
            var groups = anatomicRegionGroups.GenerateAnatomicRegionGroups();
            if (groups.Count > 0)
            {
                foreach (var group in groups)
                {
                    LayoutItemsRow(group, zoneStartYPosition, zoneHeight, size.Width);
                    zoneStartYPosition += zoneHeight;
                }
            }

            // Exposures advance y only when present; volumes come last, so nothing after them
            // needs the advance.
            if (exposures.Any())
            {
                LayoutItemsRow(exposures, zoneStartYPosition, zoneHeight, size.Width);
                zoneStartYPosition += zoneHeight;
            }
            LayoutItemsRow(volumes, zoneStartYPosition, zoneHeight, size.Width);

            // Frames already sized by a row pass the check below and are only adapted. Frames
            // still at zero get the shared minimum size and an error log before adapting.
            foreach (var item in zerosizeItems)
            {
                if (item.Width.AlmostEqual(0) || item.Height.AlmostEqual(0))
                {
                    item.Width = SharedProperties.MinMediaFrameWidth;
                    item.Height = SharedProperties.MinMediaFrameHeight;

                    var classifications = item.MediaRoot.ClassicRegions.IsNullOrEmpty() ? "No Anatomic Regions" : string.Join(", ", item.MediaRoot.ClassicRegions);
                    _logger.Error(
                        "Replacing incorrect frame size from light desk auto " + "layout" +
                        " for frame " + item +
                        ". Classification: " + item.MediaRoot.MediaDescriptor.Classification +
                        ". Anatomic regions: " + classifications +
                        ".Creation date: " + item.MediaRoot.CreationTimeStamp + ".");
                }

                item.Adapt(FrameAdaptMode.SetWidthToFitRoiARAndZoomToFitRoi);
            }

            // Works on the whole frame list again, constrained frames included, and the sizes that
            // Adapt has just set are what it lays out from.
            PostAdaptionLayout(frameList, placeholderList, constraintList, size);
        }

        /// <summary>
        /// Scales the union of all constraint boxes uniformly into one zone, keeping the relative
        /// positions and proportions the constraints describe, and centres the result.
        /// </summary>
        private void LayoutFramesWithConstraints(
            IEnumerable<IMediaFrameModel> framesWithLayoutConstraints,
            IEnumerable<IPlaceholderModel> placeholdersWithLayoutConstraints,
            IEnumerable<LayoutConstraint> allConstraints,
            double zoneStartYPosition, double zoneHeight, double zoneWidth)
        {
            var constraintList = allConstraints as IList<LayoutConstraint> ?? allConstraints.ToList();
            var scaleFactor = 1d;
            // The union covers every constraint in the list, including those whose item is not
            // among the given frames or placeholders.
            var boundingRect = Rect.Empty;
            constraintList.ForEach(c => boundingRect.Union(c.BoundingBox));
            // For example, in a 1000×500 zone a 200×100 bounding box gives min(5, 5) = 5, and the
            // 5% border brings it to 4.75.
            scaleFactor = Math.Min(zoneWidth/boundingRect.Width, zoneHeight/boundingRect.Height);

            //5% border
            scaleFactor -= scaleFactor*0.05;
            // Continuing the example, the scaled box is 950 wide, so (1000 − 950) / 2 = 25 centres
            // it horizontally; vertically (500 − 0 − 475) / 2 = 12.5 when the zone starts at 0.
            var horizontalOffset = (zoneWidth - boundingRect.Width*scaleFactor)/2;
            var verticalOffset = (zoneHeight - zoneStartYPosition - boundingRect.Height*scaleFactor)/2;

            foreach (var mediaFrameModel in framesWithLayoutConstraints)
            {
                // A frame is matched to its constraint by Guid. If nothing matches, its geometry
                // is left unchanged but it is still adapted.
                var constraint = constraintList.FirstOrDefault(x => x.ItemGuid == mediaFrameModel.Guid);
                if (constraint != null)
                {
                    mediaFrameModel.X = (constraint.BoundingBox.X - boundingRect.X)*scaleFactor + horizontalOffset;
                    mediaFrameModel.Y = (constraint.BoundingBox.Y - boundingRect.Y)*scaleFactor + zoneStartYPosition + verticalOffset;
                    mediaFrameModel.Width = constraint.BoundingBox.Width*scaleFactor;
                    mediaFrameModel.Height = constraint.BoundingBox.Height*scaleFactor;
                }
                // Adapt runs after the box is set, so it works inside the final scaled size.
                mediaFrameModel.Adapt(FrameAdaptMode.ZoomToFitRoi);
            }

            // Placeholders get the same mapping as frames but are never adapted.
            foreach (var placeholder in placeholdersWithLayoutConstraints)
            {
                var constraint = constraintList.FirstOrDefault(x => x.ItemGuid == placeholder.Guid);
                if (constraint != null)
                {
                    placeholder.X = (constraint.BoundingBox.X - boundingRect.X) * scaleFactor + horizontalOffset;
                    placeholder.Y = (constraint.BoundingBox.Y - boundingRect.Y) * scaleFactor + zoneStartYPosition + verticalOffset;
                    placeholder.Width = constraint.BoundingBox.Width * scaleFactor;
                    placeholder.Height = constraint.BoundingBox.Height * scaleFactor;
                }
            }
        }

        /// <summary>
        /// Works on two column-aligned rows in which null marks an empty slot, and drops the
        /// columns that are empty in both rows so the rows become narrower.
        /// </summary>
        private void OptimizeSpace(IList<IMediaFrameModel> cavityTop, List<IMediaFrameModel> cavityBottom)
        {
            _logger.Debug("Start to optimize space");
            // A frame present in both rows stays only in the top row; removing it shifts the later
            // bottom entries one column to the left.
            cavityBottom.RemoveAll(frame => frame != null && cavityTop.Contains(frame));
            var emptyColumns = new List<int>();
            // Only the columns both rows share are checked; extra trailing entries in the longer
            // row are never removed.
            var columnCount = Math.Min(cavityTop.Count, cavityBottom.Count);
            for (var column = 0; column < columnCount; column++)
            {
                if (cavityTop[column] == null && cavityBottom[column] == null)
                {
                    // Inserting at the front keeps the indices in descending order. Removing
                    // column 3 before column 1 then leaves index 1 pointing at the same column.
                    emptyColumns.Insert(0, column);
                }
            }

            foreach (var column in emptyColumns)
            {
                cavityTop.RemoveAt(column);
                cavityBottom.RemoveAt(column);
            }
            _logger.Debug("Finish to optimize space");
        }

        /// <summary>
        /// Divides one row into count equal slots, where nulls keep their slot so gaps stay
        /// visible. Each item sits at its slot's X and the row's y, and is sized to fit the slot.
        /// </summary>
        private void LayoutItemsRow(ICollection<IMediaFrameModel> items, double yPosition, double height, double width)
        {
            var index = 0;
            var count = items.Count;
            _logger.Debug("Start layouting items group ");
            foreach (var item in items)
            {
                // A null only uses up its index, so the next item moves one slot to the right.
                if (item == null)
                {
                    index++;
                }
                else
                {
                    // The count includes nulls, so slot size depends on the row's full length and
                    // not on how many frames are in it.
                    var position = MediaTemplateHelper.GetItemPosition(height, width, count, index, 0, 0);
                    _logger.Debug("(item" + index + ") " + position);
                    item.X = position.X;
                    item.Y = yPosition;
                    // A frame with no size of its own takes the whole slot.
                    if (item.Width.AlmostEqual(0) || item.Height.AlmostEqual(0))
                    {
                        item.Width = position.Width;
                        item.Height = position.Height;
                    }
                    else
                    {
                        var heightScale = position.Height / item.Height;
                        var widthScale = position.Width / item.Width;
                        // Scales uniformly to the larger fit that stays in the slot. For example,
                        // with a 200×100 slot and a 400×300 frame, the width scale of 0.5 would
                        // make it 150 high, so the height scale of 1/3 is used and the frame
                        // becomes 133.3×100.
                        var scale = item.Height * widthScale > position.Height ? heightScale : widthScale;
                        item.Width *= scale;
                        item.Height *= scale;
                    }
                    index++;
                }
            }
            _logger.Debug("Finish layouting items group");
        }

        /// <summary>
        /// Rebuilds the buckets from the adapted frames. It skips the constrained, OPG and ceph
        /// zones by offset alone, then redoes the grouped x-rays, tsa, bitewings and the row-packed
        /// exposures and volumes.
        /// </summary>
        private void PostAdaptionLayout(
            IEnumerable<IMediaFrameModel> frames,
            IEnumerable<IPlaceholderModel> placeholders,
            IEnumerable<LayoutConstraint> layoutConstraints, 
            Size workspaceSize)
        {
            _logger.Debug("Start post adaption layouting");
            var framesWithLayoutConstraints = new List<IMediaFrameModel>();
            var placeholderWithLayoutConstrainst = new List<IPlaceholderModel>();
            var opgs = new List<IMediaFrameModel>();
            var ceph = new List<IMediaFrameModel>();
            var tsa = new List<IMediaFrameModel>();
            var itemsDefaultLayout = new MediaBaseTimeCollection<OralCavityGroup>();
            var photos = new MediaBaseTimeCollection<OralCavityGroup>();
            var bitewings = new MediaBaseTimeCollection<OralCavityGroup>();
            var anatomicRegionGroups = new MediaBaseAnatomicCollection();
            var exposures = new List<IMediaFrameModel>();
            var volumes = new List<IMediaFrameModel>();

            int postZoneCount = ClassifyFrames(
                frames, 
                placeholders,
                layoutConstraints,
                framesWithLayoutConstraints,
                placeholderWithLayoutConstrainst,
                opgs, 
                ceph, 
                tsa,
                bitewings,
                photos,
                anatomicRegionGroups,
                itemsDefaultLayout, 
                exposures,
                volumes);
            _logger.Debug("Zone count: " + postZoneCount);

            // No zones means nothing to rearrange; unlike Layout, no assertion is made here.
            if (postZoneCount < 1)
            {
                return;
            }

            volumes.Sort(new MediaBaseTimeComparer());
            exposures.Sort(new MediaBaseTimeComparer());
            var zoneHeight = workspaceSize.Height / postZoneCount;
            var zoneStartYPosition = 0d;
            // Each nonzero term skips one zone that the first pass already placed. These zones are
            // not laid out again.
            zoneStartYPosition += zoneHeight * (framesWithLayoutConstraints.Count > 0 || placeholderWithLayoutConstrainst.Count > 0 ? 1 : 0);
            zoneStartYPosition += workspaceSize.Height / postZoneCount * (opgs.Count > 0 ? 1 : 0);
            zoneStartYPosition += workspaceSize.Height / postZoneCount * (ceph.Count > 0 ? 1 : 0);
            // Ceph frames are repacked from x = 0 in their current order using their adapted
            // widths; their y values are left as set in the first pass.
            SetHorizontalAlignmentLeft(ceph);
            var zoneSize = new Size(workspaceSize.Width, workspaceSize.Height / postZoneCount);
            ArrangeAnatomicGroups(itemsDefaultLayout, ref zoneStartYPosition, zoneSize.Height, zoneSize.Width, AnatomicLayout.Xray, optimizeSpace: OptimizeFreeSpace);
            LayoutItemsRow(tsa, zoneStartYPosition, zoneSize.Height, workspaceSize.Width);
            if (tsa.Count > 0)
            {
                zoneStartYPosition += zoneSize.Height;
            }
            ArrangeAnatomicGroups(photos, ref zoneStartYPosition, zoneSize.Height, zoneSize.Width, AnatomicLayout.PhotoStatus, optimizeSpace: OptimizeFreeSpace);
            ArrangeAnatomicGroups(bitewings, ref zoneStartYPosition, zoneSize.Height, zoneSize.Width, AnatomicLayout.Bitewing, false);

            // Exposures start at the top of the last zone, or of the second-to-last zone when
            // volumes exist. For example, with 4 zones of height 100 and volumes present, this
            // gives 200.
            var firstPageSize = zoneSize.Height*(postZoneCount - (volumes.Count > 0 ? 2 : 1));
            OptimizeExposuresLayout(exposures, zoneSize, firstPageSize);
            
            // Volumes always start at the top of the last zone, 300 in the same example.
            var secondPageSize = zoneSize.Height*(postZoneCount - 1);
            OptimizeExposuresLayout(volumes, zoneSize, secondPageSize);

            _logger.Debug("Finish post adaption layouting");
        }

        /// <summary>
        /// Lays out one zone's worth of rows for each time group, in the order GenerateTimeGroups
        /// yields them. Through the ref parameter, the caller's y ends below the last group.
        /// </summary>
        private void ArrangeAnatomicGroups(MediaBaseTimeCollection<OralCavityGroup> collection, ref double yPosition, double subzoneHeight, double width, AnatomicLayout anatomicLayout, bool optimizeSpace)
        {
            _logger.Debug("Start to arrange anatomic groups");
            foreach (var timeGroup in collection.GenerateTimeGroups())
            {
                switch (anatomicLayout)
                {
                    // Bitewings form one centred row and take the full subzone height.
                    case AnatomicLayout.Bitewing:
                        var bitewings = timeGroup.GetAnatomicOrderedItems();
                        LayoutItemsRow(bitewings, yPosition, subzoneHeight, width);
                        SetHorizontalAlignmentCenter(bitewings, width);
                        yPosition = yPosition + subzoneHeight;
                        break;
                    case AnatomicLayout.Xray:
                        // X-rays are split into a top row and a bottom row, which OptimizeSpace
                        // may narrow before layout.
                        var topGroup = timeGroup.GetTopItems(true);
                        var bottomGroup = timeGroup.GetBottomItems(false);

                        if (optimizeSpace)
                        {
                            OptimizeSpace(topGroup, bottomGroup);
                        }

                        var hasTopGroup = topGroup.Any(e => e != null);
                        var hasBottomGroup = bottomGroup.Any(e => e != null);
                        // The number of non-empty rows splits the subzone: one row takes the full
                        // height and two rows take half each. Either way y moves down by one
                        // subzone in total.
                        var haslayoutCount = 0;
                        if (hasTopGroup)
                            haslayoutCount++;

                        if (hasBottomGroup)
                            haslayoutCount++;

                        // When both rows are empty the divisor is zero, but the value is then
                        // unused: nothing is placed and y does not move.
                        var xraySubzoneHeight = subzoneHeight / haslayoutCount;
                        if (hasTopGroup)
                        {
                            LayoutItemsRow(topGroup.ToList(), yPosition, xraySubzoneHeight, width);
                            yPosition = yPosition + xraySubzoneHeight;
                        }
                        if (hasBottomGroup)
                        {
                            LayoutItemsRow(bottomGroup.ToList(), yPosition, xraySubzoneHeight, width);
                            yPosition = yPosition + xraySubzoneHeight;
                        }
                        break;
                    // PhotoStatus, like Bitewing, lays out anatomically ordered items in one
                    // full-height row. It ignores optimizeSpace and does not centre the row.
                    case AnatomicLayout.PhotoStatus:
                        var sequence = timeGroup.GetAnatomicOrderedItems();
                        LayoutItemsRow(sequence, yPosition, subzoneHeight, width);
                        yPosition = yPosition + subzoneHeight;
                        break;
                }
            }
            _logger.Debug("Finish to arrange anatomic groups");
        }

        /// <summary>
        /// Selects the branch that ArrangeAnatomicGroups uses for each time group.
        /// </summary>
        private enum AnatomicLayout
        {
            Bitewing,
            Xray,
            PhotoStatus
        }

        /// <summary>
        /// Packs the frames edge to edge from x = 0 in enumeration order; y and sizes are
        /// unchanged.
        /// </summary>
        private void SetHorizontalAlignmentLeft(IEnumerable<IMediaFrameModel> frames)
        {
            _logger.Debug("Aligning items to left");
            var workspaceXOffset = 0d;
            foreach (var frame in frames)
            {
                frame.X = workspaceXOffset;
                workspaceXOffset += frame.Width;
            }
            _logger.Debug("Aligning finished");
        }

        /// <summary>
        /// Centres the frames as one contiguous block. For example, widths 300 and 200 in a
        /// workspace 1000 wide start at 250 and 550.
        /// </summary>
        private void SetHorizontalAlignmentCenter(IList<IMediaFrameModel> frames, double workspaceWidth)
        {
            _logger.Debug("Aligning items horisontally");
            var opgTotalWidth = frames.Sum(item => item.Width);
            var opgOffset = (workspaceWidth - opgTotalWidth)/2;
            foreach (var item in frames)
            {
                item.X = opgOffset;
                opgOffset += item.Width;
            }
            _logger.Debug("Aligning finished");
        }

        /// <summary>
        /// Fills the caller's buckets and returns how many zones they need: one per non-empty
        /// single bucket, plus the counts of the grouped collections.
        /// </summary>
        private int ClassifyFrames(
            IEnumerable<IMediaFrameModel> mediaFrameModels,
            IEnumerable<IPlaceholderModel> placeholderModels,
            IEnumerable<LayoutConstraint> layoutConstraints, 
            ICollection<IMediaFrameModel> framesWithLayoutConstraints,
            ICollection<IPlaceholderModel> placeholdersWithLayoutConstraints, 
            ICollection<IMediaFrameModel> opgs, 
            ICollection<IMediaFrameModel> ceph,
            ICollection<IMediaFrameModel> tsa,
            MediaBaseTimeCollection<OralCavityGroup> bitewings, 
            MediaBaseTimeCollection<OralCavityGroup> photos,
            MediaBaseAnatomicCollection sequences, 
            MediaBaseTimeCollection<OralCavityGroup> xrays,
            IList<IMediaFrameModel> exposures, 
            List<IMediaFrameModel> volumes)
        {
            // Listed once because it is searched for every placeholder and every frame.
            var constraints = layoutConstraints as IList<LayoutConstraint> ?? layoutConstraints.ToList();
            _logger.Debug("Start to classify frames");
            // Only placeholders that have a constraint take part in the layout; the others are
            // never positioned.
            placeholdersWithLayoutConstraints.AddRange(placeholderModels.Where(p => constraints.Any(c => c.ItemGuid == p.Guid)));
            foreach (var item in mediaFrameModels)
            {
                // A constraint takes priority over type: a constrained frame goes only to the
                // constrained zone, whatever its classification.
                if (constraints.FirstOrDefault(c => c.ItemGuid == item.Guid) != null)
                {
                    framesWithLayoutConstraints.Add(item);
                    continue;
                }

                // A frame whose root is IScanModel becomes a volume before its classification is
                // read.
                if (item.MediaRoot is IScanModel)
                {
                    volumes.Add(item);
                    continue;
                }
                // Each case ends in continue so a frame is added to one bucket only; any
                // classification not listed goes to exposures.
                switch (item.MediaRoot.MediaDescriptor.Classification)
                {
                    case MediaClassification.ExtraoralXRayOPG:
                        opgs.Add(item);
                        continue;
                    case MediaClassification.ExtraoralXRayBitewing:
                    case MediaClassification.IntraoralXRayBitewing:
                        bitewings.Add(item);
                        continue;
                    case MediaClassification.Photo:
                        exposures.Add(item);
                        continue;
                    case MediaClassification.IntraoralXRayEndoSequence:
                        sequences.Add(item);
                        continue;
                    case MediaClassification.IntraoralXRay:
                    case MediaClassification.IntraoralXRayStatus:
                        xrays.Add(item);
                        continue;
                    case MediaClassification.ExtraoralXRayVolume:
                        volumes.Add(item);
                        continue;
                    case MediaClassification.ExtraoralXRayCeph:
                    case MediaClassification.ExtraoralXRayCephLateral:
                    case MediaClassification.ExtraoralXRayCephAP:
                    case MediaClassification.ExtraoralXRayCephPA:
                        ceph.Add(item);
                        continue;
                    case MediaClassification.ExtraoralXRayTransversal:
                        tsa.Add(item);
                        continue;
                    default:
                        exposures.Add(item);
                        break;
                }
            }

            //determine the zone count
            var zonesCount = 0;

            //incorporate the fixed zone count already determined above
            if (framesWithLayoutConstraints.Count > 0 || placeholdersWithLayoutConstraints.Count > 0)
            {
                // The constrained, OPG, ceph, tsa, volume and exposure buckets count as one zone
                // each however many items they hold, while each grouped collection adds its own
                // Count.
                zonesCount++;
            }
            if (opgs.Count > 0)
            {
                zonesCount++;
            }
            if (ceph.Count > 0)
            {
                zonesCount++;
            }

            if(tsa.Count > 0)
            {
                zonesCount++;
            }

            //incorporate variable parts
            zonesCount += xrays.Count;
            zonesCount += photos.Count;
            zonesCount += bitewings.Count;
            zonesCount += sequences.Count;

            if (volumes.Count > 0)
            {
                zonesCount++;
            }
            if (exposures.Count > 0)
            {
                zonesCount++;
            }
            _logger.Debug("Finish to classify frames");
            return zonesCount;
        }

        /// <summary>
        /// Packs the frames into rows of rects sized to the available zone, using each frame's
        /// current width and height. It then writes the rects back, shifted down by
        /// zoneVerticalOffset.
        /// </summary>
        private void OptimizeExposuresLayout(
            IList<IMediaFrameModel> exposures, 
            Size availableSize,
            double zoneVerticalOffset)
        {
            _logger.Debug("Start to optimize exposures layout");
            //Calculate used rects
            var rows = new List<List<Rect>>
                {
                    new List<Rect>()
                }; // Each row has own list of rects

            // Rects are created in the order of the exposures, and the write-back below depends on
            // that same order.
            foreach (var layout in exposures)
            {
                LayoutMath.ArrangeItem(rows, new Size(layout.Width, layout.Height), availableSize);
            }

            //Align rows with free space
            LayoutMath.FitItemsToFreeSpace(rows, availableSize);

            //Apply rects to exposures
            var exposureEnumerator = exposures.GetEnumerator();
            // Walks the rows in order and pairs each rect with the next frame through one shared
            // enumerator.
            foreach (var row in rows)
            {
                foreach (var rect in row)
                {
                    // The enumerator moves on for every rect, so a null entry still uses up its
                    // rect and keeps the later pairings aligned.
                    exposureEnumerator.MoveNext();

                    // availableSize is a local copy of the struct, so growing it here affects only
                    // the rest of this loop.
                    if (availableSize.Width < rect.Right)
                    {
                        availableSize.Width = rect.Right;
                    }

                    if (availableSize.Height < rect.Bottom)
                    {
                        availableSize.Height = rect.Bottom;
                    }
                    // Only the rect's Y is shifted by the offset; X is used as produced by the
                    // packing.
                    if (exposureEnumerator.Current != null)
                    {
                        exposureEnumerator.Current.X = rect.X;
                        exposureEnumerator.Current.Y = rect.Y + zoneVerticalOffset;
                        exposureEnumerator.Current.Width = rect.Width;
                        exposureEnumerator.Current.Height = rect.Height;
                    }
                }
            }
            _logger.Debug("Finish to optimize exposures layout");
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Sorts frames by their root's creation time, newest first, so equal timestamps do not
        /// leave the order to chance.
        /// </summary>
        private class MediaBaseTimeComparer : IComparer<IMediaFrameModel>
        {
            public int Compare(IMediaFrameModel x, IMediaFrameModel y)
            {
                // y is compared with x to reverse the natural order; for example, a frame created
                // later than another gets a negative result and is placed first.
                var res = DateTime.Compare(y.MediaRoot.CreationTimeStamp, x.MediaRoot.CreationTimeStamp);
                if (res != 0)
                    return res;
                // Ties on creation time fall back to Guid order, which gives a stable result for
                // frames created at the same moment.
                return x.Guid.CompareTo(y.Guid);
            }
        }

        #endregion
    }
}
