using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// Published with the paths of the files chosen for import (folders already resolved into their files).
    /// </summary>
    public class FilesSelectedEvent : FenterixEvent<List<string>>
    {
    }
}
