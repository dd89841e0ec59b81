/*
 * Bundles a media share with two sets of credential descriptors, one for NTFS permissions and one
 * for network-share permissions. Assert rejects a null request, a null share or a null collection,
 * but empty collections pass. The log text reuses the share's own log method and joins each
 * descriptor set with semicolons.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class MediaShareRequest : IActionRequest, IRequest
    {
        /// <summary>
        /// The collections are stored as the caller passed them. If one is a lazy query, it runs
        /// again each time it is enumerated, for example when logging.
        /// </summary>
        public MediaShareRequest(
            MediaShare mediaShare,
            IEnumerable<MediaShareCredentialDescriptor> mediaShareNtfsCredentialDescriptors,
            IEnumerable<MediaShareCredentialDescriptor> mediaShareNetShareCredentialDescriptors)
        {
            this.MediaShare = mediaShare;
            this.MediaShareNtfsCredentialDescriptors = mediaShareNtfsCredentialDescriptors;
            this.MediaShareNetShareCredentialDescriptors = mediaShareNetShareCredentialDescriptors;
        }

        /// <summary>
        /// Unlike the other members, this has a public setter, so the share can be replaced after
        /// construction; Assert and logging see whatever value is current.
        /// </summary>
        public MediaShare MediaShare { get; set; }

        public IEnumerable<MediaShareCredentialDescriptor> MediaShareNtfsCredentialDescriptors { get; protected set; }

        public IEnumerable<MediaShareCredentialDescriptor> MediaShareNetShareCredentialDescriptors { get; protected set; }

        /// <summary>
        /// This fixed text is the same for every request and does not depend on the share.
        /// </summary>
        public string ShareDescription => "SIDEXIS Media Share";

        public string ToLogMessageInternal()
        {
            // The null-conditional and ?? keep logging working when no share is set, printing a
            // placeholder instead.
            return $"{MediaShare?.ToLogMessageInternal() ?? "Media share is null."} " +
                   $"Grant access to: " +
                   $"Ntfs credential descriptor: '{MediaShareNtfsCredentialDescriptors.ToSeparatedString(";")}'. " +
                   $"Network share credential descriptor: '{MediaShareNetShareCredentialDescriptors.ToSeparatedString(";")}'.";
        }
    }

    public static class MediaShareRequestExtensions
    {
        public static void Assert(this MediaShareRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request.MediaShare, () => request.MediaShare);
            Assertion.NotNull(request.MediaShareNetShareCredentialDescriptors, () => request.MediaShareNetShareCredentialDescriptors);
            Assertion.NotNull(request.MediaShareNtfsCredentialDescriptors, () => request.MediaShareNtfsCredentialDescriptors);
        }
    }
}
