namespace Evvovik.MediaImExport.FileImport
{
    /// <summary>
    /// Marks the directory importer that reads the single DICOM files of a directory; the directory import uses it
    /// for every file and the others only to find the best reader of a series.
    /// </summary>
    public interface IDicomSingleFrameFileImporter
    {
    }
}
