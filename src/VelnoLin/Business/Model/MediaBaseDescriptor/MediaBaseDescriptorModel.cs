/*
 * Wraps one media base descriptor DTO, exposes its fields as read-only properties, and lets
 * callers read and edit its per-culture short and verbose names. The DTO's Localizations list is
 * the only store for those names. Reads turn its entries into a fresh dictionary keyed by
 * CultureInfo, and writes replace or append DTO entries in that list. A private lock object is
 * taken around the dictionary read and around each add-or-update. Equality and hashing depend only
 * on the logical name.
 */
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace VelnoLin.Business.Model.MediaBaseDescriptor
{
    /// <summary>
    /// A business model, which represents information about a media such as a modality
    /// </summary>
    public sealed class MediaBaseDescriptorModel : IMediaBaseDescriptorModelInternal, IMediaBaseDescriptorModel
    {
        private readonly object _lock;
        private readonly ILogger? _logger;
        #region Fields

        private MediaBaseDescriptorDto _mediaBaseDescriptor; // Backing field of MediaBaseDescriptor

        #endregion

        #region ctor
        /// <summary>
        /// Creates a new instance of the <see cref="MediaBaseDescriptorModel"/> class.
        /// </summary>
        /// <param name="mediaBaseDescriptor">The media base descriptor, which should be used.</param>
        /// <param name="loggerService">The logger service, which provides the logger.</param>
        public MediaBaseDescriptorModel(MediaBaseDescriptorDto mediaBaseDescriptor, ILoggerService loggerService)
        {
            _lock = new object();
            _logger = loggerService.GetLogger(GetType());

            // ToList always builds a new List, so afterwards the DTO holds a list that
            // AddOrUpdateCulture can index into and append to, whatever sequence it was given.
            mediaBaseDescriptor.Localizations = mediaBaseDescriptor.Localizations.ToList();
            MediaBaseDescriptor = mediaBaseDescriptor;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a new DTO entry for the given culture with the localization's names and a
        /// back-reference to this model's descriptor DTO. No Key is set here, which is why the
        /// update path copies the existing Key in afterwards.
        /// </summary>
        private MediaBaseDescriptorLocalizationDto CreateLocalizationDto(MediaDescriptorLocalization localization, CultureInfo culture)
        {
            return new MediaBaseDescriptorLocalizationDto { MediaDescriptor = MediaBaseDescriptor, CultureCode = culture.Name, ShortName = localization.ShortName, VerboseName = localization.VerboseName };
        }
        private MediaBaseDescriptorLocalizationDto CreateLocalizationDto(MediaDescriptorLocalization localization)
        {
            return CreateLocalizationDto(localization, localization.Culture);
        }
        #endregion

        #region IMediaDescriptorModel
        /// <summary>
        /// Determines whether the instance is equivalent to <paramref name="obj"/>
        /// </summary>
        /// <param name="obj">Instance, which which should be compared</param>
        /// <returns>True if objects are equivalent otherwise false</returns>
        public override bool Equals(object? obj)
        {
            // Only LogicalName is compared, so two models with different Ids but the same logical
            // name count as equal. GetHashCode hashes the same value to stay consistent with this.
            return obj is MediaBaseDescriptorModel mdm && mdm?.LogicalName.Equals(LogicalName) == true;
        }

        /// <summary>
        /// Gets the HashCode of the media descriptor
        /// </summary>
        /// <returns>HashCode</returns>
        public override int GetHashCode()
        {
            return LogicalName.GetHashCode();
        }
        /// <summary>
        /// String representation of the instance
        /// </summary>
        /// <returns>String representation</returns>
        public override string ToString()
        {
            return string.Format("Id = {0}, LogicalName = {1}, Category = {2}, Classification = {3}",  MediaBaseDescriptor.Key, LogicalName, Category, Classification);
        }
        #endregion

        #region IMediaDescriptorModelInternal

        /// <inheritdoc/>
        public int Id => MediaBaseDescriptor.Key;
        /// <inheritdoc/>
        public string LogicalName => MediaBaseDescriptor.LogicalName;
        /// <inheritdoc/>
        public MediaCategory Category => MediaBaseDescriptor.Category;
        /// <inheritdoc/>
        public MediaClassification Classification => MediaBaseDescriptor.Classification;
        /// <inheritdoc/>
        public string ClassicTakeType => MediaBaseDescriptor.ClassicTakeType;
        /// <inheritdoc/>
        public bool IsXRay => MediaBaseDescriptor.IsXRay;
        /// <inheritdoc/>
        public bool IsDisplayable => MediaBaseDescriptor.IsDisplayable;

        /// <inheritdoc/>
        public IReadOnlyDictionary<CultureInfo, MediaDescriptorLocalization> DescriptorLocalizations
        {
            get
            {
                lock (_lock)
                {
                    // A new dictionary is built on every read, so changes made through the
                    // returned instance never reach the DTO.
                    var cultures = new Dictionary<CultureInfo, MediaDescriptorLocalization>();
                    try
                    {
                        foreach (var dto in MediaBaseDescriptor.Localizations)
                        {
                            var culture = new CultureInfo(dto.CultureCode);
                            var localization = new MediaDescriptorLocalization(culture, dto.ShortName, dto.VerboseName);
                            // Dictionary.Add throws on a second entry for an equal culture, and
                            // new CultureInfo throws on an unknown code. Either way the catch
                            // below logs and the loop stops.
                            cultures.Add(culture, localization);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error($"Loading cultures failed. MediaDescriptor: {this}", ex);
                    }
                    
                    // After a failure this holds only the entries added before it. For example,
                    // with stored codes de, fr, de, the result holds de and fr.
                    return cultures;
                }
            }
        }

        /// <inheritdoc/>
        public void ClearCultures() 
        { 
            // Replaces the list with a new empty one instead of clearing it in place, so the
            // stored Keys are dropped together with their entries.
            MediaBaseDescriptor.Localizations = new List<MediaBaseDescriptorLocalizationDto>(); 
        }
        /// <inheritdoc/>
        public void AddOrUpdateCulture(MediaDescriptorLocalization mediaDescriptorLocalization)
        {
            // Defaults to also filling in missing parent cultures.
            AddOrUpdateCulture(mediaDescriptorLocalization, true);
        }
        /// <inheritdoc/>
        public void AddOrUpdateCulture(MediaDescriptorLocalization mediaDescriptorLocalization, bool executeRecursive)
        {
            lock (_lock)
            {
                // Each stored code is turned into a CultureInfo and compared by equality, so only
                // the first matching entry is updated.
                var descriptorLocalization = MediaBaseDescriptor.Localizations.FirstOrDefault(localization => new CultureInfo(localization.CultureCode).Equals(mediaDescriptorLocalization.Culture));
                var dto = CreateLocalizationDto(mediaDescriptorLocalization);
                if (descriptorLocalization != null)
                {
                    // Carrying the stored Key over lets the replacement keep the identity of the
                    // entry it overwrites, at the same list position.
                    dto.Key = descriptorLocalization.Key;
                    MediaBaseDescriptor.Localizations[MediaBaseDescriptor.Localizations.IndexOf(descriptorLocalization)] = dto;
                }
                else
                {
                    MediaBaseDescriptor.Localizations.Add(dto);
                    var parentCulture = mediaDescriptorLocalization.Culture.Parent;
                    // Walks up the parent chain until it reaches the invariant culture, whose Name
                    // is empty. For example, adding de-CH with nothing stored also adds de with
                    // the same names, while a de that is already stored is left as it is. When
                    // executeRecursive is false, the loop does not run.
                    while (string.Empty != parentCulture.Name && executeRecursive)
                    {
                        if (!MediaBaseDescriptor.Localizations.Any(localization => new CultureInfo(localization.CultureCode).Equals(parentCulture)))
                        {
                            MediaBaseDescriptor.Localizations.Add(CreateLocalizationDto(mediaDescriptorLocalization, parentCulture));
                        }
                        parentCulture = parentCulture.Parent;
                    }
                }
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Gets or sets the media base descriptor.
        /// </summary>
        public MediaBaseDescriptorDto MediaBaseDescriptor { get => _mediaBaseDescriptor; set => _mediaBaseDescriptor = value; }
        #endregion
    }
}
