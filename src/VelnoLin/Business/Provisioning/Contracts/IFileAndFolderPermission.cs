using VelnoLin.Business.Provisioning.Model;

namespace VelnoLin.Business.Provisioning.Contracts
{
  /// <summary>
  /// Folder permissions, inheritance changes and file permissions are held in three separate
  /// arrays, each processed by the step using them.
  /// </summary>
  public interface IFileAndFolderPermission
  {
    /// <summary>Gets the folder credentials.</summary>
    /// <value>The folder credentials.</value>
    CredentialDescriptor[] FolderCredentialDescriptors { get; }

    /// <summary>Gets the folder credential inheritance.</summary>
    /// <value>The folder credential inheritance.</value>
    CredentialInheritanceDescriptor[] FolderCredentialInheritanceDescriptors { get; }

    /// <summary>Gets the file credentials.</summary>
    /// <value>The file credentials.</value>
    FileCredentialDescriptor[] FileCredentialDescriptors { get; }
  }
}
