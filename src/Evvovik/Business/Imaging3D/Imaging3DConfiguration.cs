namespace Evvovik.Business.Imaging3D
{
    /// <summary>
    /// Encapsulates configuration values for Layout that are serialized into document
    /// </summary>
    public class Imaging3DConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Imaging3DConfiguration"/> class.
        /// </summary>
        public Imaging3DConfiguration()
        {
            // By default the layout is one row of two columns, stored under this name when the
            // configuration is written into a document.
            Rows = 1;
            Columns = 2;
            Name = "GalileosPanoramaCurves";
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the rows.
        /// </summary>
        /// <value>The rows.</value>
        public int Rows { get; set; }

        /// <summary>
        /// Gets or sets the columns.
        /// </summary>
        /// <value>The columns.</value>
        public int Columns { get; set; }
    }
}
