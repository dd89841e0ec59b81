/*
 * Immutable pairing of a media share with two sets of share credential descriptors, one for NTFS
 * and one for the network share, plus a description. It is not an action request. Its log text
 * comes from an extension overload that takes SetupMediaShareItem directly, with no cast.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Extensions;


namespace VelnoLin.Business.Provisioning.Requests
{
    public class SetupMediaShareItem
    {
        public SetupMediaShareItem(
			Model.MediaShare mediaShare, 
			IEnumerable<Infrastructure.Core.IO.ShareCredentialDescriptor> mediaShareNtfsCredentialDescriptors,
			IEnumerable<Infrastructure.Core.IO.ShareCredentialDescriptor> mediaShareNetShareCredentialDescriptors,
			string shareDescription
		)
        {
			ShareDescription = shareDescription;
			MediaShare = mediaShare;
            // The sequences are kept as the references passed in. A lazy source is therefore
            // enumerated again each time a reader walks it.
            MediaShareNtfsCredentialDescriptors = mediaShareNtfsCredentialDescriptors;
			MediaShareNetShareCredentialDescriptors = mediaShareNetShareCredentialDescriptors;
		}
	
		public Model.MediaShare MediaShare { get; }

		public IEnumerable<Infrastructure.Core.IO.ShareCredentialDescriptor> MediaShareNtfsCredentialDescriptors { get; }

		public IEnumerable<Infrastructure.Core.IO.ShareCredentialDescriptor> MediaShareNetShareCredentialDescriptors { get; }

		public string ShareDescription { get; }

		public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal(this);
        }


    }
}
