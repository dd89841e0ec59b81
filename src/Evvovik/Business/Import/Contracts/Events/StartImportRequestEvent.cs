using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// Published with the paths of files to import as if they were picked in the file dialog.
    /// </summary>
    public class StartImportRequestEvent : FenterixEvent<List<string>>
    {
    }
}
