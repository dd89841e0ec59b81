namespace VelnoLin.Tools.ActionQuery
{
    /// <summary>
    /// A rejection class that can accompany a bool to
    /// assist with elaborating why the value returned was false.
    /// </summary>
    public class QueryRejection : QueryObjection
    {
        /// <summary>
        /// The query was rejected because it is not implemented.
        /// </summary>
        public static readonly QueryRejection NotImplemented = new QueryRejection("The method is not implemented.");

        /// <summary>
        /// Constructor for the QueryResultRejection.
        /// </summary>
        public QueryRejection(string description) : base(description) { }
    }
}
