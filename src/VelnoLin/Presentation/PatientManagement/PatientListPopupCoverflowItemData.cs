namespace VelnoLin.Presentation.PatientManagement
{
  /// <summary>
  /// This class holds an index label and how often it occurs.
  /// </summary>
  internal class PatientListPopupCoverflowItemData
  {
    #region Constructors

    /// <summary>
    /// When this constructor is used, Count keeps its default of 0.
    /// </summary>
    public PatientListPopupCoverflowItemData(string content)
    {
      Content = content;
    }

    /// <summary>
    ///   Constructor of the CoverflowItemData class.
    /// </summary>
    /// <param name="content">The content for the coverflow item</param>
    /// <param name="count">The number of occurrences of the content item</param>
    public PatientListPopupCoverflowItemData(string content, int count)
    {
      Content = content;
      Count = count;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// The content of the item e.g a string
    /// </summary>
    public string Content { get; set; }

    /// <summary>
    /// The number of occurrences
    /// </summary>
    public int Count { get; set; }

    #endregion Properties
  }
}
