using System;
using VelnoLin.Data.Dto.Operation;

namespace VelnoLin.Data.Dto.Viewsets
{
    #region Imports



    using System.Collections.Generic;
    using System.Runtime.Serialization;
    #endregion

    /// <summary>
    /// Defines a Viewset template Data Transport Object.
    /// </summary>
    [DataContract]
    public class ViewsetTemplateDto
    {
        #region Private Fields

        /// <summary>
        /// These timestamps are stored and exchanged exactly as given. Their DateTime.Kind is kept,
        /// and no conversion to or from local time happens in this class.
        /// </summary>
        private DateTime creationTimeStamp;
        private DateTime lastUsageTimeStamp;
        private string associatedMediaDescriptorName;
        private List<ViewBoxDto> viewBoxes;
        private Size totalSize;
        private bool isSystemTemplate;
        /// <summary>
        /// Unlike the view box list, this list is never created here, so it is null until a caller
        /// or the serializer assigns it.
        /// </summary>
        private List<DescriptorLocalizationDto> descriptorLocalizations;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="ViewsetTemplateDto"/> object.
        /// </summary>
        public ViewsetTemplateDto()
        {
            // A new template starts with an empty view box list, so callers can add boxes straight
            // away. DataContractSerializer does not run this constructor, so a received instance
            // has a null list when the member is missing from the message.
            ViewBoxes = new List<ViewBoxDto>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the timestamp of the template's creation stored locally on the device.
        /// </summary>
        [DataMember]
        public DateTime CreationTimeStamp
        {
            get { return creationTimeStamp; }
            set
            {
                creationTimeStamp = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the timestamp of the template's last usage.
        /// </summary>
        [DataMember]
        public DateTime LastUsageTimeStamp
        {
            get { return lastUsageTimeStamp; }
            set
            {
                lastUsageTimeStamp = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the name of the media descriptor associated with the template.
        /// </summary>
        [DataMember]
        public string AssociatedMediaDescriptorName
        {
            get { return associatedMediaDescriptorName; }
            set
            {
                associatedMediaDescriptorName = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the viewboxes belonging to this Template.
        /// </summary>
        [DataMember]
        public List<ViewBoxDto> ViewBoxes
        {
            get { return viewBoxes; }
            // Assigning replaces the list reference itself. Null is accepted, and a shared list is
            // used as is, not copied.
            set { viewBoxes = value; }
        }

        /// <summary>
        /// Gets or sets the total size of the template.
        /// </summary>
        [DataMember]
        public Size TotalSize
        {
            get { return totalSize; }
            set
            {
                totalSize = value;
                
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is a default template.
        /// </summary>
        [DataMember]
        public bool IsSystemTemplate
        {
            get { return isSystemTemplate; }
            set
            {
                isSystemTemplate = value;
                
            }
        }

        /// <summary>
        /// Gets or sets a list of descriptor localizations, defining localized information about this view.
        /// </summary>
        [DataMember]
        public List<DescriptorLocalizationDto> DescriptorLocalizations
        {
            get { return descriptorLocalizations; }
            // Null is accepted here as well, so readers must check for it before enumerating.
            set { descriptorLocalizations = value; }
        }

        #endregion
    }
}
