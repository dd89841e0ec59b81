/*
 * Options shared by export models: the chosen codec format, read-only here, and whether to
 * anonymise.
 */
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using System.ComponentModel;

namespace Evvovik.Presentation.Export.Contracts
{
    public interface IExportOptions : INotifyPropertyChanged
    {
        CodecFileFormat ExportFormat { get; }
        bool Anonymize { get; set; }
    }	
}
