using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Presentation.PatientManagement
{
  /// <summary>
  /// Control displaying a single coverflow item of the patient list popup
  /// </summary>
  public class PatientListPopupCoverflowItem : ContentControl
  {
    #region Methods (1)

    #region PUBLIC

    // Constructors

    /// <summary>
    ///   Constructor of the CoverflowItem
    /// </summary>
    /// <param name="content">Content to display in CoverflowItem</param>
    /// <param name="startOfAppearance">
    ///   Value in percent where the CoverflowItem should
    ///   start to appear or disappear
    /// </param>
    /// <param name="endOfAppearance">
    ///   Value in percent where the CoverflowItem should end
    ///   to appear or disappear
    /// </param>
    public PatientListPopupCoverflowItem(object content, double startOfAppearance, double endOfAppearance)
    {
      _content = content;
      StartOfAppearance = startOfAppearance;
      EndOfAppearance = endOfAppearance;
      // This is the centre of the span; for [0.2, 0.5] it is 0.35.
      MidpointOfAppearance = startOfAppearance + (endOfAppearance - startOfAppearance) / 2;
      var contentTextBlock = new TextBlock
      {
        Text = _content.ToString(),
      };
      Content = contentTextBlock;

    }

    #endregion PUBLIC

    #endregion Methods (1)

    #region Fields (1)

    private readonly object _content;

    #endregion Fields (1)

    #region Constructors (1)
    static PatientListPopupCoverflowItem()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(PatientListPopupCoverflowItem), new FrameworkPropertyMetadata(typeof(PatientListPopupCoverflowItem)));
    }
    #endregion Constructors (1)

    #region Properties (5)

    /// <summary>
    /// Value in percent where the CoverflowItem should end to appear or disappear
    /// </summary>
    public double EndOfAppearance { get; private set; }

    /// <summary>
    /// Value in percent where the CoverflowItem should start to appear or disappear
    /// </summary>
    public double StartOfAppearance { get; private set; }

    /// <summary>
    /// The value where this coverflow item is almost fully visible
    /// </summary>
    public double MidpointOfAppearance { get; private set; }

    /// <summary>
    /// The delta of the current display coverflow item and this item
    /// </summary>
    public double RelativeDeltaToCurrentItem { get; set; }

    /// <summary>
    /// The relative size of this item
    /// </summary>
    public double RelativeSize { get; set; }

    #endregion Properties (5)
  }
}
