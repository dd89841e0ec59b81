/*
 * Replaces null with a placeholder object so callers can call GetType without a null check.
 */
namespace VelnoLin.Presentation.Controls.ObjectInspection
{
	internal class NullReference
	{
		public static object WrapIfNecessary(object instance)
		{
			// Non-null values pass through unchanged, and each null gets a new placeholder.
			return instance ?? new NullReference();
		}
	}
}
