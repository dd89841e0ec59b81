/*
 * Applies a native relief routine in place to a 2D grayscale image buffer. The mapping is
 * registered as version 1 under a fixed type-name string, and the constructor takes its display
 * name from the relief resource. Apply validates both models before calling the Gray8 or Gray16
 * routine of FilterWrapper.ManagedFilter. Both routines receive the input model's maximum gray
 * value.
 */
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using System;
using Evvovik.Filters.Resources.Properties;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Represents a relief filter.
    /// </summary>
    public sealed class ReliefFilter : FilterBase<IFilterData2D>
    {
        private static void DefineMapV1()
        {
            // The type name is a literal rather than typeof(...).FullName, so renaming the class
            // leaves the mapped name as written here.
            Mapper.DefineMap<ReliefFilter>(1, "Evvovik.Business.Filters.ReliefFilter", true);
        }

        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReliefFilter"/> class.
        /// </summary>
        public ReliefFilter()
        {
            FilterParameters = new MetaType(() => FilterResources.FilterName_Relief);
        }

        /// <inheritdoc />
        public override bool IsEqualTo(IFenterixViewFilter other)
        {
            // The filter has no settings, so any ReliefFilter is equal to this one.
            var otherFilter = other as ReliefFilter;
            if (otherFilter == null)
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        public override void Apply()
        {
            var inputData = InputModel.Data;
            if (InputModel.Width <= 0 || InputModel.Height <= 0)
            {
                throw new Exception("Width and height must be set");
            }

            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }

            // Width, height and stride are copied from the output model into the input model, and
            // the format goes the other way, so both models describe the same image.
            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;
            OutputModel.Format = InputModel.Format;

            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:
                    FilterWrapper.ManagedFilter.ApplyReliefToGray8(OutputModel.Data, OutputModel.Width,
                        OutputModel.Height, OutputModel.Stride, InputModel.MaxGrayValue);
                    break;
                case PixelColorFormat.Gray16:
                    FilterWrapper.ManagedFilter.ApplyReliefToGray16(OutputModel.Data, OutputModel.Width,
                        OutputModel.Height, OutputModel.Stride, InputModel.MaxGrayValue);
                    break;
            }
        }
    }
}
