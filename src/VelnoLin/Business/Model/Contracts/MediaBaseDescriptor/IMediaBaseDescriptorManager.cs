using System;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.Model.Contracts.MediaBaseDescriptor
{
    /// <summary>
    /// Created descriptor models are only added to the store when a Medium is created, or when
    /// SaveMediaBaseDescriptorModel is called.
    /// </summary>
    public interface IMediaBaseDescriptorManager : IDisposable
    {
        /// <summary>
        /// Returns a MediaBaseDescriptor by logical name
        /// </summary>
        /// <param name="logicalName">the logical name</param>
        /// <returns>the model</returns>
        IMediaBaseDescriptorModel GetByLogicalName(string logicalName);

        /// <summary>
        /// Tries to return a MediaBaseDescriptor by logical name.
        /// </summary>
        /// <param name="logicalName">the logical name</param>
        /// <returns>the model</returns>
        IMediaBaseDescriptorModel TryGetByLogicalName(string logicalName);

        /// <summary>
        /// Creates a instance of an IMediaBaseDescriptorModel, not adding it to the MediaBaseDescriptorModelManagers store; this
        /// however is done when creating a Medium
        /// </summary>
        /// <param name="logicalName">logicalName</param>
        /// <param name="mediaCategory">mediaCategory</param>
        /// <param name="mediaClassification">mediaClassification</param>
        /// <param name="isXRay">true if this is an X-ray medium</param>
        /// <param name="isDisplayable">true if this medium can be displayed by the client</param>
        /// <param name="descriptorLocalizations">a list of localized descriptions</param>
        /// <param name="classicTakeType">A classic (Sidexis XG) take type identifier</param>
        /// <param name="defaultAnatomicRegion">The default anatomic region of this media</param>
        /// <param name="executeRecursive"></param>
        /// <returns>the model</returns>
        IMediaBaseDescriptorModel CreateMediaBaseDescriptorModel(
            string logicalName,
            MediaCategory mediaCategory,
            MediaClassification mediaClassification,
            bool isXRay,
            bool isDisplayable,
            IList<MediaDescriptorLocalization> descriptorLocalizations,
            string classicTakeType,
            string defaultAnatomicRegion,
            bool executeRecursive);

        /// <summary>
        /// Created an IMediaBaseDescriptorModel, not adding it to the MediaBaseDescriptorModelManagers store; this
        /// however is done when creating a Medium
        /// </summary>
        /// <param name="logicalName">The logical name as contained in the media table</param>
        /// <param name="mediaCategory">The media's media category</param>
        /// <param name="mediaClassification">The media's media classification</param>
        /// <param name="isXRay">true if this is an X-ray media</param>
        /// <param name="isDisplayable">true if this media can be displayed by the client</param>
        /// <param name="descriptorLocalizations">A list of localized descriptions</param>
        /// <param name="classicTakeType">A classic (Sidexis XG) take type identifier</param>
        /// <param name="defaultAnatomicRegion">The region on which the media was taken</param>
        /// <returns></returns>
        IMediaBaseDescriptorModel CreateMediaBaseDescriptorModel(
            string logicalName,
            MediaCategory mediaCategory, 
            MediaClassification mediaClassification,
            bool isXRay,
            bool isDisplayable,
            IList<MediaDescriptorLocalization> descriptorLocalizations,
            string classicTakeType,
            string defaultAnatomicRegion);

        /// <summary>
        /// Saves mediaBaseDescriptorModel to the database.
        /// </summary>
        void SaveMediaBaseDescriptorModel(IMediaBaseDescriptorModel mediaBaseDescriptorModel);

        /// <summary>
        /// Updates the Icon for a medium
        /// </summary>
        /// <param name="logicalName">LogicalName of the medium type</param>
        /// <param name="icon">Data of the icons</param>
        void UpdateIcon(string logicalName, byte[] icon);

        /// <summary>
        /// Updates the Icon for a medium
        /// </summary>
        /// <param name="logicalName">LogicalName of the medium type</param>
        /// <param name="icon">Data of the icons</param>
        void UpdateIcon(string logicalName, Stream icon);

        /// <summary>
        /// Tries to get the iconData for a specific <paramref name="mediaBaseDescriptor"/>, taking the fallback options into account (or null, if none is availble)..
        /// </summary>
        /// <param name="mediaBaseDescriptor">the MediaBaseDescriptor</param>
        /// <param name="big">flag whether the big icon shall be returned</param>
        /// <returns>the icon data</returns>
        byte[] TryGetIconData(IMediaBaseDescriptorModel mediaBaseDescriptor, bool big = false);

        /// <summary>
        /// Tries to get the iconData for a specific <paramref name="logicalName"/>, taking the fallback options into account and big.
        /// </summary>
        /// <param name="logicalName">the logicalname of the media base category</param>
        /// <param name="big">flag whether the big icon shall be returned</param>
        /// <returns>the icon data</returns>
        byte[] TryGetIconData(string logicalName, bool big = false);
    }
}
