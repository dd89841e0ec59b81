/*
 * Filter handle for any filter, holding a given name and its already serialized parameters, both
 * read-only.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
	public class GenericFilterHandle : IFilterHandle
	{
		public GenericFilterHandle(string name, string serializedParams) { Name = name; SerializedParams = serializedParams; }
		public string Name { get; }
		public string SerializedParams { get; }
	}
}
