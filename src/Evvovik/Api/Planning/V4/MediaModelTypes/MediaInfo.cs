using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// The base class for all medical media.
	/// </summary>
	/// <seealso cref="RasterImageMediaInfo" />
	/// <seealso cref="VolumeMediaInfo" />
	/// <seealso cref="ExtensionMediaInfo" />
	public abstract class MediaInfo
	{
		/// <summary>
		/// Protected internal allows derived types in other assemblies to call it, but the derived
		/// types shown all have internal constructors.
		/// </summary>
		protected internal MediaInfo(Guid guid, string name, DateTime acquisitionOrImportTimeStamp,
			string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid)
		{
			Guid = guid;
			Name = name;
			AcquisitionOrImportTimeStamp = acquisitionOrImportTimeStamp;
			DescriptorLogicalName = descriptorLogicalName;
			// The collection is stored by reference, not copied.
			AnatomicRegions = anatomicRegions;
			PatientGuid = patientGuid;
		}

		/// <summary>
		/// Gets the unique media guid of the media.
		/// </summary>
		public Guid Guid { get; private set; }

		/// <summary>
		/// Gets the name of the media attribute.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the logical identification of the descriptor and indicates its purpose.
		/// </summary>
		public string DescriptorLogicalName { get; private set; }

		/// <summary>
		/// Gets a collection of identifiers which indicate the anatomical regions visible in the medium.
		/// </summary>
		public IEnumerable<string> AnatomicRegions { get; private set; }

		/// <summary>
		/// Gets a value indicating the media's patient's guid.
		/// </summary>
		public Guid PatientGuid { get; private set; }

		/// <summary>
		/// Gets a value indicating the media's acquisition / import time stamp.
		/// </summary>
		public DateTime AcquisitionOrImportTimeStamp { get; private set; }
	}
}
