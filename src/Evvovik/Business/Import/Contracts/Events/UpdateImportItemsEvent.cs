using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Events;
using Evvovik.Business.Import.Contracts;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// Published with the import items gathered from the files added to the interactive import.
    /// </summary>
    public class UpdateImportItemsEvent : FenterixEvent<IList<IMediaImportItem>>
    {
    }
}
