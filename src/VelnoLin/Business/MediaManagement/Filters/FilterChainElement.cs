/*
 * Wraps one view filter as an entry of a filter chain, pairing it with an IsActive flag and a
 * settable Host reference. The filter is fixed at construction and must not be null. A static
 * version-1 type map rebuilds elements through that same constructor, so deserialized elements
 * pass the same check.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Types;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Filters
{
    public class FilterChainElement : NotifyPropertyChangedBase, IFilterChainElement, IFilterChainElementInternal
    {
        /// <summary>
        /// This stays null until InitializeMapper runs. Each call to InitializeMapper replaces it
        /// with a new mapper.
        /// </summary>
        private static GenericTypeMapper mapper;

        [Mapper]
        public static GenericTypeMapper Mapper
        {
            get { return mapper; }
            private set { mapper = value; }
        }

        [MapperInitialization]
        static void InitializeMapper()
        {
            DefineMapV1();
        }

        private static void DefineMapV1()
        {
            Mapper = new GenericTypeMapper();

            // Version 1 map under the model type name "VelnoLin.Business.Model.FilterChainElement";
            // mapped data is rebuilt through the constructor so the non-null filter check still
            // applies.
            Mapper.DefineMap<FilterChainElement>(1, "VelnoLin.Business.Model.FilterChainElement", true)
                .Ctor(meta =>
                {
                    // The filter and flag are read from the mapped data first and passed in
                    // together, because the filter has no setter to assign afterwards.
                    var result = new FilterChainElement(
                        filter: meta.GetValue<IFenterixViewFilter>(i => i.Filter),
                        isActive: meta.GetValue<bool>(i => i.IsActive)
                    );
                    return result;
                })
                .Prop(i => i.IsActive)
                .Prop(i => i.Filter);
        }

        private readonly IFenterixViewFilter _filter;
        private bool _isActive;

        public FilterChainElement(IFenterixViewFilter filter, bool isActive)
        {
            // This rejects a null filter. Because _filter is readonly, an element's filter can
            // never be swapped later, only its IsActive state.
            Assertion.NotNull(filter, () => filter); 
            _filter = filter;
            IsActive = isActive;            
        }

        public IFenterixViewFilter Filter
        {
            get { return _filter; }
        }

        /// <summary>
        /// The frame whose filter chain holds this element.
        /// </summary>
        public IFilterHost Host { get; set; }

        public bool IsActive
        {
            get { return _isActive; }
            set { CompareSetRaiseProperty(ref _isActive, value, () => IsActive); }
        }
    }
}
