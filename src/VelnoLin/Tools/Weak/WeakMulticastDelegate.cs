/*
 * Wraps a delegate by passing it to a generic base typed with itself.
 */
namespace VelnoLin.Tools.Weak
{
	public class WeakMulticastDelegate : WeakMulticastDelegateOfType<WeakMulticastDelegate>
	{
		public WeakMulticastDelegate(System.Delegate realDelegate)
			: base(realDelegate)
		{
		}
	}
}
