/*
 * Carries brightness, contrast, gamma and a filter chain from one frame to another and maps them
 * into metadata. StoreSettings copies them from a frame and marks them saved; LoadSettings writes
 * the three numbers back only when saved, but replaces the target's filters in every case.
 * PrepareForSessionRestore sets the mark without copying, so values filled in by the mapper get
 * applied; Reset clears the mark and filters but keeps the numbers.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using System.Collections.Generic;
using MapperAttribute = VelnoLin.Tools.TypeMapping.MapperAttribute;
using MapperInitializationAttribute = VelnoLin.Tools.TypeMapping.MapperInitializationAttribute;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Synchronization
{
	public class BCGFilterMapping
	{
		public BCGFilterMapping()
		{
			_filters = new List<IFilterChainElement>(2);
			Brightness = 0.0;
			Contrast = 0.0;
			Gamma = 1.0;
			_bcgSettingsSaved = false;
		}

		public List<IFilterChainElement> Filters
		{
			get => _filters; 
			// Refills the same list instead of swapping it, so the readonly field and anyone
			// holding Filters keep one shared instance.
			private set
			{
				_filters.Clear();
				_filters.AddRange(value);
			}
		}

		public double Brightness { get;private set; }
		public double Contrast { get; private set; }
		public double Gamma { get; private set; }

		[MapperAttribute]
		public static GenericTypeMapper MetaDataMapper { get; private set; }

		public void Reset()
		{
			_bcgSettingsSaved = false;
			_filters.Clear();
		}

		public void PrepareForSessionRestore()
		{
			_bcgSettingsSaved = true;
		}

		public void StoreSettings(IMediaFrameModel frameToStoreSettingsFrom)
		{
			Brightness = frameToStoreSettingsFrom.Brightness;
			Contrast = frameToStoreSettingsFrom.Contrast;
			Gamma = frameToStoreSettingsFrom.Gamma;
			_filters.Clear();
			_filters.AddRange(frameToStoreSettingsFrom.Filters);
			_bcgSettingsSaved = true;
		}

		public void LoadSettings(IMediaFrameModel frameToLoadSettingsTo)
		{
			if (_bcgSettingsSaved)
			{

				frameToLoadSettingsTo.Brightness = Brightness;
				frameToLoadSettingsTo.Contrast = Contrast;
				frameToLoadSettingsTo.Gamma = Gamma;
			}
			// Runs even when nothing was saved, so a target loaded after Reset ends with an empty
			// filter chain.
			frameToLoadSettingsTo.ClearFilters();
			frameToLoadSettingsTo.Add(_filters);
		}

		public void AddFilterToStoredFilters(IFilterChainElement filterToAdd)
		{
			_filters.Add(filterToAdd);
		}

		[MapperInitializationAttribute]
		private static void InitializeMapper()
		{
			MetaDataMapper = new GenericTypeMapper();
			DefineMapV1();
		}

		private static void DefineMapV1()
		{
			// Version 1 maps the three numbers and the filter list; only filters whose Filter
			// reports IsMappable are written, read filters are appended through
			// AddFilterToStoredFilters, and the last delegate empties the list.
			MetaDataMapper.DefineMap<BCGFilterMapping>(1, "VelnoLin.Business.MediaManagement.Synchronization.BCGFilterMapping")
				.Prop(mapping => mapping.Brightness).Prop(mapping => mapping.Contrast).Prop(mapping => mapping.Gamma)
				.List(mapping => mapping.Filters, mapping => mapping.Filter.IsMappable(), (mapping, filter) => mapping.AddFilterToStoredFilters(filter), mapping => mapping._filters.Clear());
		}

		private readonly List<IFilterChainElement> _filters;
		private bool _bcgSettingsSaved;
	}
}
