using VelnoLin.Tools.Extensions.Media;
using System.Collections.Generic;
using System.Globalization;

namespace VelnoLin.Business.Model.Contracts.MediaBaseDescriptor
{
    /// <summary>
    /// The interface of the MediaBaseDescriptorModel
    /// </summary>
    public interface IMediaBaseDescriptorModel
    {
        #region Properties

        ///<Summary>
        ///Representation of the private field _id.
        ///<Summary>
        int Id { get; }

        ///<Summary>
        ///Representation of the private field _logicalName.
        ///<Summary>
        string LogicalName { get; }

        ///<Summary>
        ///Representation of the private field _mediaCategory.
        ///<Summary>
        MediaCategory Category { get; }

        ///<Summary>
        ///Representation of the private field _mediaClassification.
        ///<Summary>
        MediaClassification Classification { get; }

        ///<Summary>
        ///Representation of the private field _classicTakeType.
        ///<Summary>
        string ClassicTakeType { get; }

        ///<Summary>
        ///Representation of the private field _isXRay.
        ///<Summary>
        bool IsXRay { get; }

        ///<Summary>
        ///Representation of the private field _isDisplayable.
        ///<Summary>
        bool IsDisplayable { get; }

        /// <summary>
        /// A list of localized descriptions
        /// </summary>
        IReadOnlyDictionary<CultureInfo, MediaDescriptorLocalization> DescriptorLocalizations { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Clear all culture settings.
        /// </summary>
        void ClearCultures();

        /// <summary>
        /// Add or update a culture specific media image tag. Culture specific tags are used in the Tooltip on the group extension indicator
        /// </summary>
        void AddOrUpdateCulture(MediaDescriptorLocalization mediaDescriptorLocalization);

        /// <summary>
        /// Add or update a culture specific media image tag. Culture specific tags are used in the Tooltip on the group extension indicator
        /// </summary>
        void AddOrUpdateCulture(MediaDescriptorLocalization mediaDescriptorLocalization, bool executeRecursive);

        #endregion Methods
    }
}
