/*
 * Wraps one exportable image view as a bindable export item, exposing its media model, creation
 * time, preview bitmap, a computed display name, an assignable file name and a selection flag. The
 * shared export options decide whether Patient returns the real patient or an anonymous one. A
 * listener attached in the constructor re-raises Patient when that choice changes. Items sort by
 * the text of their view ids.
 */
using System;
using Evvovik.Presentation.Export.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Presentation.Export.Util;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Presentation.Export
{
    internal class ExportItemViewModel : ViewModelBase, IRasterImageExportItem, IComparable<ExportItemViewModel>, ISelectable
    {
	    /// <summary>
	    /// Shared options object; Patient reads its Anonymize flag on every access.
	    /// </summary>
	    private readonly IExportOptions _exportOptions;
    	private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
	    private bool _isSelected;
	    private string _fileName;

        public ExportItemViewModel(ExportableImageViewInfoExt exportableImageViewInfo, System.Windows.Media.Imaging.BitmapSource previewImage, IExportOptions exportOptions, INotifyPropertyChangedListener notifyPropertyChangedListener)
        {
            ExportableImageViewInfo = exportableImageViewInfo;
            PreviewImage = previewImage;
	        _exportOptions = exportOptions;
	        _notifyPropertyChangedListener = notifyPropertyChangedListener;
	        // Switching anonymisation on or off changes which patient is shown, so Patient is
	        // re-notified whenever the option's Anonymize value changes.
	        _notifyPropertyChangedListener.Attach<IExportOptions, bool>(_exportOptions, i => i.Anonymize, () =>
	        {
		        RaisePropertyChanged(() => Patient);
	        });
        }

        public ExportableImageViewInfoExt ExportableImageViewInfo { get; private set; }

        public DateTime CreationTimeStamp
        {
            get
            {
                return Model.CreationTimeStamp;
            }
        }

        public IMediaBaseModel Model
        {
            // Model, and through it CreationTimeStamp and Patient, reads the wrapped info live on
            // each access rather than copying values.
            get { return ExportableImageViewInfo.MediaBase; }
        }

        public System.Windows.Media.Imaging.BitmapSource PreviewImage { get; private set; }

        public string FileName
        {
	        get { return _fileName; }
			// Only code in the same assembly can assign the file name; every assignment notifies,
			// even when the value is unchanged.
			internal set
			{
				_fileName = value;
				RaisePropertyChanged(() => FileName);
			}
        }

        public string DisplayName
        {
            // Recomputed from the wrapped info on every read, and no change notification is raised
            // for it.
            get { return ExportFilenameCreator.CreateExportPreviewDisplayName(ExportableImageViewInfo); }
        }

        public IPatientModel Patient
        {
			get
			{
			    // A new anonymous patient is created on every read; nothing is cached.
			    return _exportOptions.Anonymize ? new AnonymousPatient() : Model.RootNode.Patient;
			}
        }

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				// Notifies on each assignment without comparing to the old value.
				_isSelected = value;
				RaisePropertyChanged(() => IsSelected);
			}
		}

		public int CompareTo(ExportItemViewModel other)
        {
            // Orders items by ordinal comparison of the view ids' string forms, not by their
            // numeric values; a null other throws.
            return string.Compare(ExportableImageViewInfo.ViewId.ToString(), other.ExportableImageViewInfo.ViewId.ToString(), StringComparison.Ordinal);
        }
    }
}
