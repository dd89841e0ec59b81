namespace VelnoLin.Tools.Weak
{
	/// <summary>
	/// Passes itself as the type argument so the base class can refer to this derived type.
	/// </summary>
	public class PriroNixMulticastDelegate : PriroNixMulticastDelegateOfType<PriroNixMulticastDelegate>
	{
		public PriroNixMulticastDelegate(System.Delegate realDelegate)
			: base(realDelegate)
		{
		}
	}
}
