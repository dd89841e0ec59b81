/*
 * Two small enums: delete or move, file or folder.
 */
namespace VelnoLin.Business.Provisioning.Model
{
	public enum OperationType
	{
		Delete = 0,
		Move = 1
	}

  public enum ResourceType
	{
		File = 0,
		Folder = 1
	}

}
