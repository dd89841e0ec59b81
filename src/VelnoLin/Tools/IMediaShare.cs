namespace VelnoLin.Tools
{
    /// <summary> A shared media directory the can be accessed from another process </summary>
    public interface IMediaShare
    {
        /// <summary> UNC path to the media directory, i.e. \\&lt;THISCOMPUTER&gt;\MediaShare</summary>
        string UncPath { get; }
    }
}
