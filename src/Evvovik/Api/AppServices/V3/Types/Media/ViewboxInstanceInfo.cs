using System;

namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// One box of a stored layout; AssociatedImage is null while no image is placed in it.
    /// </summary>
    public class ViewboxInstanceInfo : ViewboxTemplateInfo
    {
        public Guid? AssociatedImage { get; set; }
    }
}
