/*
 * Presents the e-mail export as an export plugin. Its texts and icon are fixed resources, while
 * the tooltip and enabled state are computed from the e-mail export model on each read. Show and
 * cancel calls pass through to that model.
 */
using System;
using System.Linq;
using Evvovik.Presentation.Export.EMailExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Tools.Types;
using Evvovik.Export.Resources.Properties;


namespace Evvovik.Presentation.Export.EMailExport
{
    public class EMailExportPlugin : NotifyPropertyChangedBase, IExportPlugin
    {
        private readonly IEMailExportModel _emailExportModel;
        private readonly IExportableImageViewProvider _exportableImageViewProvider;

        public EMailExportPlugin(IEMailExportModel emailExportModel, IExportableImageViewProvider exportableImageViewProvider)
        {
            _exportableImageViewProvider = exportableImageViewProvider;
            _emailExportModel = emailExportModel;
        }

        public string Name
        {
            get 
            {
                return Resources.EMailExportName; 
            }
        }

        public string Heading
        {
            get 
            {
                return Resources.EMailExportHeading; 
            }
        }

        public string Description
        {
            get 
            {
                return Resources.EMailExportDescription;
            }
        }

        public Uri ExportIcon 
        {
            get 
            {
                return new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/IconEmail.png");
            }
        }

        public string ToolTip 
        {
            get 
            {
                // The tooltip warns only when no mail profile is configured; otherwise it is null.
                if (!_emailExportModel.IsOutlookInstalled())
                {
                    return Resources.NoMapiClientFound;
                }
                return null;
            }
        }

        public bool IsEnabled
        {
            get
            {
                // Enabled only when the workflow allows the e-mail step and at least one
                // exportable image view is available; the value is recomputed on every read.
                return _emailExportModel.CanExport() && _exportableImageViewProvider.ExportableImageViewInfo.Any();
            }
        }

        public void ShowExport()
        {
            _emailExportModel.ShowExport();
        }

        public void Refresh()
        {
            // IsEnabled has no stored value, so Refresh raises its change to make bindings read it
            // again.
            RaisePropertyChanged(() => IsEnabled);
        }

        public void CancelExport()
        {
          // Passing false means cancelling from the plugin closes the e-mail views without showing
          // the export overview again.
          _emailExportModel.CancelExport(false);
        }
    }
}
