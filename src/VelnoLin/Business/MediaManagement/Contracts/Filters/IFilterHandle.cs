namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// Identifies a filter type by name, which locators and factories use as the key.
    /// </summary>
    public interface IFilterHandle
	{
		/// <summary>
		/// This defines the filter type - an individual string for each filter existing in the system.
		/// It should be named alike the filter implementation. Therefore, using the nameof() operator is a good option.
		/// Examples would be "Varnish" or "Normalize" or "Removable Filter Divider", "Positive-Negative Inverter Filter", etc.
		/// </summary>
		string Name { get; }
    }
}
