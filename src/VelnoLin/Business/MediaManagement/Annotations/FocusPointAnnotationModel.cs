/*
 * Holds the settings for a focus point annotation on top of the colored annotation base: which
 * axes can be dragged, whether the point is deactivated, the axis colors, two line thicknesses and
 * two fixed layout lengths. Each of the three constructors rejects negative thicknesses before
 * assigning anything. Only Appearance and the two thickness properties can change after
 * construction, and they raise change notifications when they do. A static initializer registers
 * three versioned maps with the Mapper, all under the same type name string, and each map rebuilds
 * the model through one of the constructors.
 */
using System;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Tools;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// Every property except Appearance and the two thicknesses is get-only, so it can be set only
    /// by a constructor.
    /// </summary>
    public class FocusPointAnnotationModel : ColoredAnnotationModel, IFocusPointAnnotationModel
    {
        /// <summary>
        /// Backing field for Appearance; no constructor assigns it, so it keeps its default value
        /// until the setter is called.
        /// </summary>
        private FocusPointAppearance _appearance;
        /// <summary>
        /// Backing fields for the two thickness properties. Constructors assign them through the
        /// property setters, so building an object also raises their change notifications.
        /// </summary>
        private double _focusPointLineThickness;
        private double _focusPointInteractorLineThickness;

        /// <summary>
        /// Uses the same fixed orange for both axis colors instead of taking colors as arguments,
        /// and defaults the offset to 10, the maximum length to 40 and the thicknesses to 1 and 2.
        /// The V1 and V2 maps build objects through this overload with three arguments.
        /// </summary>
        public FocusPointAnnotationModel(bool isHorizontalAxisInteractionEnabled, bool isVerticalAxisInteractionEnabled,
            bool isFocusPointDeactivated, double focusPointLineThickness = 1, double focusPointInteractorLineThickness = 2,
            double focusPointLineCenterOffset = 10, double focusPointInteractionLineMaxLength = 40, bool isEndoModusSliceRotation = false)
        {
            // Runs before any assignment, so a negative thickness throws before any property
            // setter runs. Zero passes, and so does NaN, because NaN < 0 is false.
            ThrowExceptionOnInvalidLineThickness(focusPointLineThickness, focusPointInteractorLineThickness);

            FocusPointLineCenterOffset = focusPointLineCenterOffset;
            FocusPointInteractionLineMaxLength = focusPointInteractionLineMaxLength;
            IsHorizontalAxisInteractionEnabled = isHorizontalAxisInteractionEnabled;
            IsVerticalAxisInteractionEnabled = isVerticalAxisInteractionEnabled;
            IsFocusPointDeactivated = isFocusPointDeactivated;
            IsEndoModusSliceRotationEnabled = isEndoModusSliceRotation;
            HorizontalAxisColor = Color.FromRgb(250, 128, 0);
            VerticalAxisColor = Color.FromRgb(250, 128, 0);

            FocusPointLineThickness = focusPointLineThickness;
            FocusPointInteractorLineThickness = focusPointInteractorLineThickness;
        }

        /// <summary>
        /// Takes colors but no layout lengths, so FocusPointLineCenterOffset is always 10 and
        /// FocusPointInteractionLineMaxLength is always 40 here. When all eight arguments are
        /// given, C# prefers this overload over the next one, because the next one would need its
        /// two defaults filled in.
        /// </summary>
        public FocusPointAnnotationModel(bool isHorizontalAxisInteractionEnabled, bool isVerticalAxisInteractionEnabled,
            bool isFocusPointDeactivated, bool isEndoModusSliceRotation, Color horizonalAxisColor, Color verticalAxisColor, double focusPointLineThickness = 1,  double focusPointInteractorLineThickness = 2)
        {
            ThrowExceptionOnInvalidLineThickness(focusPointLineThickness, focusPointInteractorLineThickness);
            FocusPointLineCenterOffset = 10;
            FocusPointInteractionLineMaxLength = 40;
            IsHorizontalAxisInteractionEnabled = isHorizontalAxisInteractionEnabled;
            IsVerticalAxisInteractionEnabled = isVerticalAxisInteractionEnabled;
            IsFocusPointDeactivated = isFocusPointDeactivated;
            IsEndoModusSliceRotationEnabled = isEndoModusSliceRotation;
            HorizontalAxisColor = horizonalAxisColor;
            VerticalAxisColor = verticalAxisColor;

            FocusPointLineThickness = focusPointLineThickness;
            FocusPointInteractorLineThickness = focusPointInteractorLineThickness;
        }

        /// <summary>
        /// Same as the previous overload, except that both thicknesses are required and the two
        /// layout lengths can be set; they default to 10 and 40.
        /// </summary>
        public FocusPointAnnotationModel(bool isHorizontalAxisInteractionEnabled, bool isVerticalAxisInteractionEnabled,
            bool isFocusPointDeactivated, bool isEndoModusSliceRotation, Color horizonalAxisColor, Color verticalAxisColor,
            double focusPointLineThickness, double focusPointInteractorLineThickness, double focusPointLineCenterOffset = 10,
            double focusPointInteractionLineMaxLength = 40)
        {
            ThrowExceptionOnInvalidLineThickness(focusPointLineThickness, focusPointInteractorLineThickness);

            FocusPointLineCenterOffset = focusPointLineCenterOffset;
            FocusPointInteractionLineMaxLength = focusPointInteractionLineMaxLength;
            IsHorizontalAxisInteractionEnabled = isHorizontalAxisInteractionEnabled;
            IsVerticalAxisInteractionEnabled = isVerticalAxisInteractionEnabled;
            IsFocusPointDeactivated = isFocusPointDeactivated;
            IsEndoModusSliceRotationEnabled = isEndoModusSliceRotation;
            HorizontalAxisColor = horizonalAxisColor;
            VerticalAxisColor = verticalAxisColor;

            FocusPointLineThickness = focusPointLineThickness;
            FocusPointInteractorLineThickness = focusPointInteractorLineThickness;
        }

        /// <summary>
        /// Besides the two thicknesses, this is the only setting that can change later. It goes
        /// through the base helper CompareSetRaiseProperty, while the thickness setters below store
        /// the value and notify without comparing.
        /// </summary>
        public FocusPointAppearance Appearance
        {
            get => _appearance;
            set => CompareSetRaiseProperty(ref _appearance, value, () => Appearance);
        }

        /// <summary>
        /// None of the three maps lists this property or FocusPointInteractionLineMaxLength, and
        /// the constructor call in each map leaves them at 10 and 40.
        /// </summary>
        public double FocusPointLineCenterOffset { get; }

        public double FocusPointInteractionLineMaxLength { get; }

        public bool IsHorizontalAxisInteractionEnabled { get; }

        public bool IsEndoModusSliceRotationEnabled { get; }

        public Color HorizontalAxisColor { get; }
        public Color VerticalAxisColor { get; }

        public bool IsVerticalAxisInteractionEnabled { get; }

        public bool IsFocusPointDeactivated { get; }

        /// <summary>
        /// The setter stores any value and raises PropertyChanged every time, even when the value
        /// is unchanged. The non-negative check exists only in the constructors, so a negative
        /// value assigned later is not rejected here.
        /// </summary>
        public double FocusPointLineThickness
        {
            get => _focusPointLineThickness;
            set
            {
                _focusPointLineThickness = value;
                RaisePropertyChanged(nameof(FocusPointLineThickness));
            }
        }

        public double FocusPointInteractorLineThickness
        {
            get => _focusPointInteractorLineThickness;
            set
            {
                _focusPointInteractorLineThickness = value;
                RaisePropertyChanged(nameof(FocusPointInteractorLineThickness));
            }
        }

        /// <summary>
        /// Registers versions 1, 2 and 3 in that order, all under the same type name string.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
            DefineMapV2();
            DefineMapV3();
        }

        /// <summary>
        /// The line thickness is checked first, so if both values are negative the exception names
        /// focusPointLineThickness.
        /// </summary>
        private void ThrowExceptionOnInvalidLineThickness(double focusPointLineThickness,
            double focusPointInteractorLineThickness)
        {
            if (focusPointLineThickness < 0)
                throw new ArgumentOutOfRangeException(nameof(focusPointLineThickness));

            if (focusPointInteractorLineThickness < 0)
                throw new ArgumentOutOfRangeException(nameof(focusPointInteractorLineThickness));
        }

        /// <summary>
        /// Version 1 has no deactivation flag, so the constructor call passes true for it. A V1
        /// model therefore always comes back deactivated, with the default orange colors,
        /// thicknesses 1 and 2, and slice rotation off.
        /// </summary>
        private static void DefineMapV1()
        {
            Mapper.DefineMap<FocusPointAnnotationModel>(1, "VelnoLin.Business.Model.Annotations.FocusPointAnnotationModel", true)
                .Ctor(i => new FocusPointAnnotationModel(
                        i.GetValue(c => c.IsHorizontalAxisInteractionEnabled),
                        i.GetValue(c => c.IsVerticalAxisInteractionEnabled),
                true
                        ))
                .Prop<FocusPointAppearance, FocusPointAppearance>(i => i.Appearance, null, null, null)
                .Prop<bool, bool>(i => i.IsHorizontalAxisInteractionEnabled, null, null, null)
                .Prop<bool, bool>(i => i.IsVerticalAxisInteractionEnabled, null, null, null);
        }

        /// <summary>
        /// Adds IsFocusPointDeactivated to both the constructor call and the property list. Colors,
        /// thicknesses and slice rotation still take the first constructor's defaults.
        /// </summary>
        private static void DefineMapV2()
        {
            Mapper.DefineMap<FocusPointAnnotationModel>(2, "VelnoLin.Business.Model.Annotations.FocusPointAnnotationModel", false)
                .Ctor(i => new FocusPointAnnotationModel(
                        i.GetValue(c => c.IsHorizontalAxisInteractionEnabled),
                        i.GetValue(c => c.IsVerticalAxisInteractionEnabled),
                        i.GetValue(c => c.IsFocusPointDeactivated)
                ))
                .Prop<FocusPointAppearance, FocusPointAppearance>(i => i.Appearance, null, null, null)
                .Prop<bool, bool>(i => i.IsHorizontalAxisInteractionEnabled, null, null, null)
                .Prop<bool, bool>(i => i.IsVerticalAxisInteractionEnabled, null, null, null)
                .Prop<bool, bool>(i => i.IsFocusPointDeactivated, null, null, null);
        }

        /// <summary>
        /// Passes eight values, which binds to the overload that takes colors but no layout
        /// lengths. For example, thicknesses of 1.5 and 3 read through GetValue yield an object
        /// with those thicknesses, offset 10 and maximum length 40. A negative thickness value
        /// makes the constructor throw.
        /// </summary>
        private static void DefineMapV3()
        {
            Mapper.DefineMap<FocusPointAnnotationModel>(3, "VelnoLin.Business.Model.Annotations.FocusPointAnnotationModel", false)
                .Ctor(i => new FocusPointAnnotationModel(
                    i.GetValue(c => c.IsHorizontalAxisInteractionEnabled),
                    i.GetValue(c => c.IsVerticalAxisInteractionEnabled),
                    i.GetValue(c => c.IsFocusPointDeactivated),
                    i.GetValue(c => c.IsEndoModusSliceRotationEnabled), 
                    i.GetValue(c => c.HorizontalAxisColor),
                    i.GetValue(c => c.VerticalAxisColor),
                    i.GetValue(c => c.FocusPointLineThickness),
                    i.GetValue(c => c.FocusPointInteractorLineThickness)
                ))
                .Prop<FocusPointAppearance, FocusPointAppearance>(i => i.Appearance, null, null, null)
                .Prop<bool, bool>(i => i.IsHorizontalAxisInteractionEnabled, null, null, null)
                .Prop<bool, bool>(i => i.IsVerticalAxisInteractionEnabled, null, null, null)
                .Prop<bool, bool>(i => i.IsFocusPointDeactivated, null, null, null)
                .Prop<bool, bool>(i => i.IsEndoModusSliceRotationEnabled, null, null, null)
                .Prop<Color, Color>(i => i.HorizontalAxisColor, null, null, null)
                .Prop<Color, Color>(i => i.VerticalAxisColor, null, null, null)
                .Prop<double, double>(i => i.FocusPointLineThickness, null, null, null)
                .Prop<double, double>(i => i.FocusPointInteractorLineThickness, null, null, null);
        }
    }
}
