/*
 * Read-only contract for one accordion entry of recorded media. It exposes a preview image, a
 * formatted time and description, the raw record date and the media container.
 */
using System;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    public interface IAccordionItemViewModel
    {
        ImageSource PreviewImage { get; }
        string RecordTimeLap { get; }
        string ImageDescription { get; }
        DateTime RecordDate { get; }
        IMediaSummaryContainer Media { get; }
    }
}
