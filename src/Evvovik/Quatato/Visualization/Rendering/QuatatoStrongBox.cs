namespace Evvovik.Quatato.Visualization.Rendering
{
    /// <summary>
    /// Every time when C# passes a value type as a parameter to a function, the value will be copied.
    /// 
    /// This class provides a mechanism for allowing C# to pass a value type as a reference.
    /// </summary>
    public class QuatatoStrongBox<T>
    {
        /// <summary>
        /// Initializes a new instance of the QuatatoStrongBox<TValue> class by using the specified value.
        /// </summary>
        /// <param name="value">The initial value of this QuatatoStrongBox<TValue>.</param>
        public QuatatoStrongBox(T value)
        {
            // Holding the value in a class lets several holders share one copy, so changes through
            // Value are seen by all of them.
            Value = value;
        }

        /// <summary>
        /// Gets or sets the value held in this instance of QuatatoStrongBox.
        /// </summary>
        public T Value { get; set; }
    }
}
