using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Virtualization
{
    /// <summary>
    /// Code borrowed from "Silverlight 2 Datagrid hack – virtualization + paging".
    /// </summary>
    public interface IDataProvider<T>
    {
        /// <summary>
        /// Raised when the underlying data changes; consumers should then fetch the count and the
        /// visible range again.
        /// </summary>
        event EventHandler DataChanged;

        /// <summary>
        /// Gets or sets the size of the page.
        /// </summary>
        /// <value>
        /// The size of the page.
        /// </value>
        int PageSize { get; set; }

        /// <summary>
        /// Fetches the number of rows in the data set.
        /// </summary>
        /// <returns></returns>
        int FetchCount();

        /// <summary>
        /// Returns records at the specified indexes.
        /// </summary>
        /// <param name="startPos">The start position.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<T> FetchRange(int startPos, int count);
    }
}
