/*
 * Serializable data contract for a quality check standard that adds only a Name to its base type;
 * QualityCheckDto refers to it through its Standard property.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using Newtonsoft.Json;

namespace VelnoLin.Data.Dto
{
    [DataContract]
    public class QualityCheckStandardDto : ActiveDtoStandardBase
    {
        #region Private Variables
        private string _name;
        #endregion Private Variables


        #region Constructor
        public QualityCheckStandardDto()
        {

        }
        #endregion

        #region Properties
        [DataMember]
        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        #endregion Properties
    }
}
