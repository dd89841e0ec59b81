/*
 * Holds one transfer-function control point: a value, a color and a Guid key fixed at
 * construction, with change notifications on set. The constructor subtracts an optional offset
 * from the given value. The static mapper rebuilds instances from stored metadata through that
 * constructor, while SaveToSession stores Value plus the offset and the offset itself, so a save
 * and restore give the same Value.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Tools;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.TransferFunction
{
    public class ControlPointModel : NotifyPropertyChangedBase, IControlPointModel
    {
        private Color _color;
        private double _value;
        private double _currentValueOffset;
        
        [Mapper]
        public static GenericTypeMapper MetaDataMapper { get; }= new GenericTypeMapper();
        private readonly Guid _key;

        /// <summary>
        /// Value must be assigned before CurrentValueOffset, whose setter subtracts from it; for
        /// value 100 and offset 10, Value ends as 90.
        /// </summary>
        public ControlPointModel(double value, Color color, double valueOffset = 0)
        {
            Value = value;
            Color = color;
            CurrentValueOffset = valueOffset;
            _key = Guid.NewGuid();
        }

        public double Value
        {
            get => _value;
            set => CompareSetRaiseProperty(ref _value, value, () => Value);
        }

        public double CurrentValueOffset
        {
            get => _currentValueOffset;
            // Subtracts the new offset from the current Value; only the constructor calls it,
            // since a second call would shift Value again.
            private set
            {
                _currentValueOffset = value;
                Value -= _currentValueOffset;
                RaisePropertyChanged(nameof(CurrentValueOffset));
            }
        }

        public Color Color
        {
            get => _color;
            set => CompareSetRaiseProperty(ref _color, value, () => Color);
        }

        public Guid Key => _key;

        /// <summary>
        /// MemberwiseClone copies _key, so a clone keeps the same Key as its source.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        private static void DefineMapV1()
        {
            MetaDataMapper
                .DefineMap<ControlPointModel>(1, "VelnoLin.Business.MediaManagement.TransferFunction.ControlPointModel", false)
                .Ctor(meta => new ControlPointModel(meta.GetValue<double>(i=>i.Value),
                                                    meta.GetValue<Color>(i=>i.Color),
                                                    meta.GetValue<double>(i=>i.CurrentValueOffset)
                                                    ))
                .Prop<Color, Color>(model => model.Color)
                .ActionFrom( SaveToSession );
        }



        /// <summary>
        /// Adds the offset back before storing, so for Value 90 and offset 10 it stores 100 and 10,
        /// and the mapped constructor turns that into 90 again.
        /// </summary>
        private static void SaveToSession(object controlPointModel, MetaObject<ControlPointModel> metaObject)
        {
            /// should be saved to the session as, to not overwrite the stored ControlPointModel without any loss of information,
            /// because the ControlPointModel stores the values that had been chosen per default.
            metaObject.SetValue(nameof(ControlPointModel.Value), "VelnoLin.Business.MediaManagement.TransferFunction.ControlPointModel", 1, ((ControlPointModel)controlPointModel).Value + ((ControlPointModel)controlPointModel).CurrentValueOffset);
            metaObject.SetValue(nameof(ControlPointModel.CurrentValueOffset), "VelnoLin.Business.MediaManagement.TransferFunction.ControlPointModel", 1, ((ControlPointModel)controlPointModel).CurrentValueOffset);
        }
    }
}
