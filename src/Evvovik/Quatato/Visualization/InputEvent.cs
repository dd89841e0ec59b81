namespace Evvovik.Quatato.Visualization
{
  public abstract class InputEvent
  {
	public int TimeStamp { get; set; }

	/// <summary>
	/// Orders by arrival stamp; a null event sorts before any real one, and two nulls compare
	/// equal.
	/// </summary>
	public static int Compare(InputEvent x, InputEvent y)
	{
	  if (x == null)
	  {
		if (y == null)
		{
		  // Both objects are null, considered equal
		  return 0;
		}
		else
		{
		  // Only x is null, considered smaller
		  return -1;
		}
	  }
	  else if (y == null)
	  {
		// Only y is null, considered smaller
		return 1;
	  }
	  else
	  {
		// Excluding integer overflow issues, we expecte this to be fine.
		return (x.TimeStamp - y.TimeStamp);
	  }
	}
  }
}
