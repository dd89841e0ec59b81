/*
 * Holds a read-only snapshot of one container's descriptive fields, filled either field by field
 * or from the container's main typed summary. The summary-based constructor derives IsXRay from
 * the descriptor, false when there is none, and a Hash from the container's contained summaries.
 * The patient is kept privately and exposed through PatientGuid and TryGetPatientInfo, both null
 * when none was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// Container field information. 
    /// </summary>
    public class ContainerInfo
    {
        private readonly IPatientInfo _patient;

        public ContainerInfo(
            Guid guid,
            int id,
            long hash,
            string name,   
            DateTime creationTimeStamp,
            IEnumerable<string> anatomicRegions,
            bool isDeleted,
            bool isHidden,
            bool isOutsourced,
            IMediaBaseDescriptorModel mediaDescriptor,
            string previewImagePath,   
            string importHash,
            bool isXRay, 
            bool? wasCreatedOnSite,
            DateTime? mediaModified,
            bool? isReimport,
            IPatientInfo patient = null)
        {
            _patient = patient;
            Guid = guid;
            Id = id;
            Hash = hash;
            Name = name;
            CreationTimeStamp = creationTimeStamp;
            // Stores the given sequence without copying it, so a lazy sequence is evaluated again
            // on each enumeration of AnatomicRegions.
            AnatomicRegions = anatomicRegions;
            IsDeleted = isDeleted;
            IsHidden = isHidden;
            IsOutsourced = isOutsourced;
            MediaDescriptor = mediaDescriptor;
            PreviewImagePath = previewImagePath;
            ImportHash = importHash;
            IsXRay = isXRay;
            WasCreatedOnSite = wasCreatedOnSite;
            MediaModified = mediaModified;
            IsReimport = isReimport;
        }

        /// <summary>
        /// The information of <paramref name="container"/>, taken from its main <paramref name="mediaSummary"/>;
        /// the hash is computed from the summaries that the container holds.
        /// </summary>
        public ContainerInfo(TypedMediaSummary mediaSummary, IMediaSummaryContainer container)
            : this(mediaSummary.Guid, mediaSummary.Id, ComputeHash(container), mediaSummary.Name, mediaSummary.CreationTimeStamp,
                   mediaSummary.AnatomicRegionLight, mediaSummary.IsDeleted, mediaSummary.IsHidden, mediaSummary.IsOutsourced,
                   mediaSummary.MediaDescriptor, mediaSummary.PreviewImagePath, mediaSummary.ImportHash,
                   mediaSummary.MediaDescriptor?.IsXRay ?? false, mediaSummary.WasCreatedOnSite, mediaSummary.MediaModified,
                   mediaSummary.IsReimport, mediaSummary.TryGetPatient())
        {
        }

        /// <summary>
        /// The same in every process for the same content: an FNV-1a hash over the guid and the
        /// modification time of each contained summary, in guid order. Adding, removing or changing
        /// a summary changes it.
        /// </summary>
        private static long ComputeHash(IMediaSummaryContainer container)
        {
            // unchecked lets the oversized constant be cast to long, keeping its bit pattern as a
            // negative value, and lets each multiplication wrap on overflow instead of throwing.
            unchecked
            {
                var hash = (long)14695981039346656037UL;
                // Null summaries are skipped, and sorting by guid makes the result independent of
                // the order the container returns them in; an empty container returns the starting
                // value unchanged.
                foreach (var summary in container.GetContainingSummaries().Where(summary => summary != null).OrderBy(summary => summary.Guid))
                {
                    // Each summary contributes 24 bytes, 16 from the guid and 8 from the ticks,
                    // with 0 ticks when MediaModified is null; two summaries therefore fold 48
                    // bytes in sequence.
                    var bytes = summary.Guid.ToByteArray().Concat(BitConverter.GetBytes(summary.MediaModified?.Ticks ?? 0L));
                    // Every byte is XORed into the running value before multiplying, so the order
                    // of bytes matters.
                    foreach (var b in bytes)
                        hash = (hash ^ b) * 1099511628211L;
                }

                return hash;
            }
        }

        public int Id { get; private set; }

        public Guid Guid { get; private set; }

        /// <summary>
        /// Set only by the constructors; from the summary-based one it is the ComputeHash result
        /// over the contained summaries, not a value taken from the main summary.
        /// </summary>
        public long Hash { get; private set; }

        public string Name { get; private set; }

        public DateTime CreationTimeStamp { get; private set; }

        public IEnumerable<string> AnatomicRegions { get; private set; }

        public bool IsDeleted { get; private set; }

        public bool IsHidden { get; private set; }

        public bool? WasCreatedOnSite { get; private set; }

        public bool IsOutsourced { get; private set; }

        public string PreviewImagePath { get; private set; }


        public string ImportHash { get; }

        public bool IsXRay { get; private set; }

        /// <summary>
        /// The media descriptor.
        /// </summary>
        public IMediaBaseDescriptorModel MediaDescriptor { get; private set; }

        /// <summary>
        /// Read from the patient on each access rather than stored.
        /// </summary>
        public Guid? PatientGuid
        {
            get
            {
                if (_patient != null)
                {
                    return _patient.Guid;
                }

                return null;
            }
        }
        

        public DateTime? MediaModified { get; }

        public bool? IsReimport { get; }

        public IPatientInfo TryGetPatientInfo()
        {
            return _patient;
        }
    }

    /// <summary>
    /// Mutable pair of name strings, visible only inside this assembly.
    /// </summary>
    internal class PatientNameContainer
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
