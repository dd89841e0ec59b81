/*
 * Adapts an API view filter to the platform's 2D filter base class. Apply copies the input image
 * into managed buffers, lets the API filter process them and copies the result back. Parameters
 * round-trip through the type mapper as the filter key plus the API filter's own parameter string.
 * The registrar's factory builds instances, and FilterUpdater calls Invalidate to raise a
 * parameter change.
 */
using System;
using System.Runtime.InteropServices;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;

namespace Evvovik.Api.Common.V2.Internal.ViewFilter
{
    internal class WrappingViewFilter : FilterBase<IFilterData2D>
    {
        private readonly Evvovik.Api.Common.V2.ViewFilter.IViewFilter _viewFilter;
        private readonly Evvovik.Api.Common.V2.Shell.IControlFactory _controlFactory;
        private readonly ILogger _logger;

        #region Serialization

        /// <summary>
        /// These buffers are kept between Apply calls and reallocated only when the needed length
        /// changes, so no new pair of arrays is needed per frame.
        /// </summary>
        private byte[] _lastInputBuffer;
        private byte[] _lastOutputBuffer;

        private static void DefineMapV1()
        {
            // On load, the key selects the registered factory, which builds the wrapper and the
            // API filter; the second action then restores the saved parameter string. On save, the
            // first action writes the API filter's current parameters under the same type name and
            // version.
            Mapper.DefineMap<WrappingViewFilter>(1, "Evvovik.Api.Common.V2.Internal.ViewFilter.WrappingViewFilter", true).Ctor(meta =>
            {
                var filterKey = meta.GetValue<string>(nameof(FilterKey));
                return ViewFilterRegistrar.GetViewFilterFactoryForDeserialization(filterKey).CreateFilterInternal(new WrappingViewFilterHandle(filterKey));
            }).Prop(i => i.FilterKey).Action((instance, meta) =>
                {
#pragma warning disable CC0070 // Do not assign property in action mapping
                    meta.SetValue("FilterParameters", "Evvovik.Api.Common.V2.Internal.ViewFilter.WrappingViewFilter", 1, instance._viewFilter.GetFilterParameters());
#pragma warning restore CC0070 // Do not assign property in action mapping
                },
                (meta, instance) =>
                {
                    var value = meta.GetValue<string>("FilterParameters");
                    instance._viewFilter.Restore(value);
                });
        }

        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        #endregion

        private class WrappingViewFilterHandle : IFilterHandle
        {
            public WrappingViewFilterHandle(string key)
            {
                Name = key;
            }

            public string Name { get; }
        }

        public WrappingViewFilter(ILoggerService loggerService, Evvovik.Api.Common.V2.Shell.IControlFactory controlFactory,
            IFilterHandle filterHandle,
            Evvovik.Api.Common.V2.ViewFilter.IViewFilter viewFilter)
        {
            FilterKey = filterHandle.Name;
            _viewFilter = viewFilter;
            _controlFactory = controlFactory;
            _logger = loggerService.GetLogger(GetType());

            // Display info is read once here, and the MetaType's display name comes from that
            // snapshot.
            var filterParams = _viewFilter.GetDisplayInfo();
            FilterParameters = new MetaType(() => filterParams.DisplayName);
        }

        public string FilterKey { get; }

        public override object TryCreateCustomFilterUi()
        {
            try
            {
                // Returns null when the API filter offers no widget or when creating the widget
                // throws.
                return (_viewFilter as Evvovik.Api.Common.V2.ViewFilter.IViewFilterWithWidget)?.CreateUi(_controlFactory);
            }
            catch (System.Exception e)
            {
                _logger.Error("Error while creating CustomFilter UI", e);
                return null;
            }
        }

        public override void Apply()
        {
            try
            {
                // Resizing and format conversion are not supported, so mismatched models leave the
                // output untouched.
                if (InputModel.Width != OutputModel.Width || InputModel.Height != OutputModel.Height || InputModel.Format != OutputModel.Format)
                {
                    _logger.Warn("Input and output models differ. This is not supported by the WrappingViewFilter.");
                    return;
                }
                // Width, height and format already match at this point. The effective step is
                // giving the input model the output's stride, so one length fits both buffers.
                InputModel.Width = OutputModel.Width;
                InputModel.Height = OutputModel.Height;
                InputModel.Stride = OutputModel.Stride;
                OutputModel.Format = InputModel.Format;
                // The length is rows times stride; for example, 512 rows at a stride of 2048 bytes
                // gives 1048576 bytes.
                var inputBufferLength = (int) (InputModel.Height * InputModel.Stride);

                if (_lastInputBuffer == null || inputBufferLength != _lastInputBuffer.Length)
                {
                    _lastInputBuffer = new byte[inputBufferLength];
                    _lastOutputBuffer = new byte[inputBufferLength];
                }

                Marshal.Copy(InputModel.Data, _lastInputBuffer, 0, inputBufferLength);
                // The output buffer starts as a copy of the input, so bytes the API filter does
                // not write pass through unchanged.
                Marshal.Copy(InputModel.Data, _lastOutputBuffer, 0, inputBufferLength);

                _viewFilter.Process(InputModel.ToApiType(), _lastInputBuffer, _lastOutputBuffer);

                Marshal.Copy(_lastOutputBuffer, 0, OutputModel.Data, inputBufferLength);
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, and the output data keeps whatever it held
                // before the failing step.
                _logger.Error("Error while applying WrappingViewFilter", e);
            }
        }

        /// <summary>
        /// Equality looks only at the API filter's type, so two instances with different parameters
        /// still compare equal.
        /// </summary>
        public override bool IsEqualTo(IFenterixViewFilter other)
            => other is WrappingViewFilter wrappingViewFilter && wrappingViewFilter._viewFilter.GetType() == _viewFilter.GetType();

        internal void Invalidate()
        {
            OnParametersChanged();
        }
    }
}
