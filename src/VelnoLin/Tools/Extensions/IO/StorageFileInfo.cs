using System;

namespace VelnoLin.Tools.Extensions.IO;

/// <summary>Generic class providing storage file info.</summary>
[Serializable]
public class StorageFileInfo
{
    /// <summary>Gets or sets storage file path.</summary>
    public string VirtualPath { get; set; }
        
    /// <summary>Gets or sets file size.</summary>
    public long Size { get; set; }
}
