/*
 * A data-contract DTO that holds a media item's root node Guid, creation timestamp and name. It
 * derives from the standard DTO base rather than the active one used by the other DTOs.
 */
using System;
using System.Runtime.Serialization;
using DtoStandardBase = VelnoLin.Data.Dto.Base.DtoStandardBase;

namespace VelnoLin.Data.Dto
{
    [DataContract]
    public class MediaBaseSlimDto : DtoStandardBase
    {
        private Guid _rootNode;
        private DateTime _creationTimeStamp;
        private string _name;

        /// <summary>
        /// Unlike the other properties, this one is not virtual, so derived types cannot override
        /// it.
        /// </summary>
        [DataMember]
        public Guid RootNode
        {
            get => _rootNode;
            set => _rootNode = value;
        }

        [DataMember]
        public virtual DateTime CreationTimeStamp
        {
            get => _creationTimeStamp;
            set => _creationTimeStamp = value;
        }

        [DataMember]
        public virtual string Name
        {
            get => _name;
            set => _name = value;
        }
    }
}
