/*
 * Holds the optional id of the image associated with one viewbox.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class ViewboxInstanceUpdateInfo
    {
        public Guid? AssociatedImage { get; set; }
    }
}
