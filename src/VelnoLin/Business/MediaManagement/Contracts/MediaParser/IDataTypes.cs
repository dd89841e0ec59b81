/*
 * Template node listing media descriptors by category, classification and logical name.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IDataTypes
    {
        IList<IMediadescriptor> Mediadescriptors { get; set; }
    }
}
