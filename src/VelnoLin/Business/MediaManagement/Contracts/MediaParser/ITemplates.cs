/*
 * Root of the parsed templates, holding the list of workspace templates and a creation timestamp.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface ITemplates
    {
        DateTime CreateTimeStamp { get; set; }

        IList<IMediaWorkspaceTemplate> MediaWorkspaceTemplates { get; set; }
    }
}
