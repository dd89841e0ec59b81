/*
 * Holds the identity, order position and rectangle (width, height, x, y) of one placeholder that
 * belongs to a viewset host. Each dimension setter clamps the incoming value into a range from 0
 * to positive infinity, checks it is not NaN, and then passes it to CompareSetRaiseProperty. A
 * static type mapper, filled by the attributed initialization method, holds a version 1 map. That
 * map rebuilds the object through the private constructor with its saved Guid. UpdateGuid and
 * ResetGuid work as a pair: the first keeps the previous Guid as a one-level backup, and the
 * second restores it once.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Business.MediaDisplay.Contracts;

namespace Evvovik.Business.MediaDisplay
{
    public sealed class PlaceholderModel : NotifyPropertyChangedBase, IPlaceholderModel
    {
        #region Instance Fields

        private double _width;
        private double _height;
        private double _x;
        private double _y;

        #endregion Instance Fields

        #region Class Methods

        /// <summary>
        /// Static, so one mapper and its map definitions are shared by every PlaceholderModel.
        /// </summary>
        [Mapper]
        private static GenericTypeMapper MetaDataMapper { get; } = new GenericTypeMapper();

        /// <summary>
        /// Fills MetaDataMapper by registering the version 1 map.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        #endregion Class Methods

        #region Instance Fields

        /// <summary>
        /// Guid.Empty marks "no backup pending"; UpdateGuid sets it and ResetGuid consumes it.
        /// </summary>
        private Guid _backupGuid = Guid.Empty;

        #endregion Instance Fields

        /// <summary>
        /// Used by the mapper. It chains to the public constructor, which first assigns a fresh
        /// Guid, and then overwrites that Guid with the stored one.
        /// </summary>
        private PlaceholderModel(Guid guid, Guid viewSetHostModelGuid, int orderPosition) : this(viewSetHostModelGuid, orderPosition)
        {
            Guid = guid;
        }

        public PlaceholderModel(Guid viewSetHostModelGuid, int orderPosition)
        {
            // Every placeholder created through this constructor gets a new identity.
            Guid = Guid.NewGuid();
            ViewsetHostModelGuid = viewSetHostModelGuid;
            OrderPosition = orderPosition;
        }

        #region Implementation of IIdentifyable

        public Guid Guid { get; private set; }

        #endregion Implementation of IIdentifyable

        #region Implementation of ISessionPersistenceAware

        public IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
        {
            return this.AsEnumerable();
        }

        public void ResetGuid()
        {
            // With no backup pending, calling ResetGuid leaves the current Guid as it is.
            if (Guid.Empty == _backupGuid)
            {
                return;
            }

            Guid = _backupGuid;
            // Clearing the backup makes a second ResetGuid do nothing.
            _backupGuid = Guid.Empty;
        }

        public void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map)
        {
        }

        // A placeholder is saved inside its workspace's data and has no storage key of its own, so the key
        // members change nothing.
        public void UpdateKey(int newKey)
        {
        }

        public void ResetKey()
        {
        }

        public void ClearKey()
        {
        }

        public void UpdateGuid(Guid newGuid)
        {
            // Empty is the no-backup marker. If Guid could become Empty, a later UpdateGuid would
            // back up Empty, and ResetGuid would then return early instead of restoring it.
            if (newGuid == Guid.Empty)
            {
                throw new FenterixInvalidArgumentException($"The value of the given new {nameof(Guid)} for the id is the empty {nameof(Guid)} what is not allowed.");
            }

            // Only one level is kept: after A→B→C through two UpdateGuid calls, ResetGuid restores
            // B, not A.
            _backupGuid = Guid;
            Guid = newGuid;
        }

        #endregion Implementation of ISessionPersistenceAware

        #region Implementation of IPlaceholderModel

        public Guid ViewsetHostModelGuid { get; }

        public int OrderPosition { get; set; }

        public double Width
        {
            get => _width;
            set
            {
                // Clamping runs before the NaN assertion. For example, -5 becomes 0 and 1e6 stays
                // 1e6; a NaN that survives clamping fails the assertion.
                var correctedValue = WidthRange.ClampValue(value);
                correctedValue.AssertIsNotNaN();
                CompareSetRaiseProperty(ref _width, correctedValue, () => Width);
            }
        }

        /// <summary>
        /// Builds a new range on each read. The 512 default lives only in the range, and _width
        /// starts at 0 until it is set.
        /// </summary>
        public RangeWithDefault<double> WidthRange => RangeWithDefault.Of(0d, double.PositiveInfinity, 512d);

        public double Height
        {
            get => _height;
            set
            {
                var correctedValue = HeightRange.ClampValue(value);
                correctedValue.AssertIsNotNaN();
                CompareSetRaiseProperty(ref _height, correctedValue, () => Height);
            }
        }

        public RangeWithDefault<double> HeightRange => RangeWithDefault.Of(0d, double.PositiveInfinity, 512d);

        public double X
        {
            get => _x;
            set
            {
                var correctedValue = XRange.ClampValue(value);
                correctedValue.AssertIsNotNaN();
                CompareSetRaiseProperty(ref _x, correctedValue, () => X);
            }
        }

        /// <summary>
        /// Positions default to 0 and cannot go below 0.
        /// </summary>
        public RangeWithDefault<double> XRange => RangeWithDefault.Of(0d, double.PositiveInfinity, 0d);

        public double Y
        {
            get => _y;
            set
            {
                var correctedValue = YRange.ClampValue(value);
                correctedValue.AssertIsNotNaN();
                CompareSetRaiseProperty(ref _y, correctedValue, () => Y);
            }
        }

        public RangeWithDefault<double> YRange => RangeWithDefault.Of(0d, double.PositiveInfinity, 0d);

        #endregion Implementation of IPlaceholderModel

        private static void DefineMapV1()
        {
            // The Ctor step reads Guid, host Guid and order position from the stored data, so the
            // rebuilt object keeps its saved identity. The Prop entries list every member the map
            // covers.
            MetaDataMapper.DefineMap<PlaceholderModel>(1, "Evvovik.Business.MediaDisplay.PlaceholderModel")
                .Ctor(mo => new PlaceholderModel(
                        mo.GetValue(i => i.Guid),
                        mo.GetValue(i => i.ViewsetHostModelGuid),
                        mo.GetValue(i => i.OrderPosition)))
                .Prop(i => i.Guid)
                .Prop(i => i.ViewsetHostModelGuid)
                .Prop(i => i.OrderPosition)
                .Prop(i => i.Width)
                .Prop(i => i.Height)
                .Prop(i => i.X)
                .Prop(i => i.Y);
        }
    }
}
