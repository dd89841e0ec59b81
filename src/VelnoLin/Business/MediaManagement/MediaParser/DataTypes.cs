/*
 * Holds the list of media descriptors that a constraint's data types refer to.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class DataTypes : IDataTypes
    {
        public IList<IMediadescriptor> Mediadescriptors { get; set; }
    }
}
