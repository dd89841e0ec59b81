namespace VelnoLin.Tools.Communication
{
    /// <summary>
    /// Designates that this method will stream data.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class StreamedAttribute : System.Attribute
    {
        
    }
}
