using System;

namespace VelnoLin.Data.Dto.Operation
{
    using System.Runtime.Serialization;
    using VelnoLin.Fundamentals.Contracts;

    /// <summary>
    /// Indicates a command recepient can't complete the request.
    /// </summary>
    [DataContract]
    public class ImpedimentDto
    {
        #region Private Fields

        private string key;

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="ImpedimentDto"/> object.
        /// </summary>
        /// <param name="key">The cause for the impediment.</param>
        public ImpedimentDto(String key)
        {
            // The key is stored without any check, so null or an empty string passes through.
            // DataContractSerializer can still deserialize this class without a parameterless
            // constructor, because it does not call constructors.
            Key = key;
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets a key defining the cause for the impediment.
        /// </summary>
        [DataMember]
        public string Key
        {
            get { return key; }
            set
            {
                key = value;
                
            }
        }

        #endregion

        /// <summary>
        /// The business layer reports what the storage service refused as impediments with the
        /// same key.
        /// </summary>
        public static implicit operator Impediment(ImpedimentDto impedimentDto) =>
            impedimentDto == null ? null : new Impediment(impedimentDto.Key);
    }
}
