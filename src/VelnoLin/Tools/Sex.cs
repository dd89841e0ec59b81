/*
 * Sex values, with Unknown first, so a default-initialized Sex is Unknown.
 */
namespace VelnoLin.Tools
{
	public enum Sex
	{
		Unknown, Male, Female
	}
}
