namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Typed filter parameter whose value falls back to the default.
    /// </summary>
    public class FilterParameter<T> : FilterParameterBase
    {
        public FilterParameter(string key, string displayText, T defaultValue = default(T), T parameterValue = default(T))
        {
            Key = key;
            DisplayText = displayText;
            DefaultValue = defaultValue;
            // Null value falls back to the default; value types are never null, so they keep the
            // value passed.
            Value = parameterValue == null ? defaultValue : parameterValue;
        }

        public string DisplayText { get; set; }

        public T Value { get; set; }

        public T DefaultValue { get; private set; }

        public string Key { get; private set; }
    }
}
