/*
 * Pairs a standard collection-change description with a flag that tells listeners whether to
 * select the first list item, and both values are set once in the constructor.
 */
using System.Collections.Specialized;

namespace VelnoLin.Business.PatientManagement.Contracts.Notifications
{
  public class PatientCollectionChangedEventArgs
  {
    #region Constructors

    public PatientCollectionChangedEventArgs(bool selectFirstItemInList, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
      SelectFirstItemInList = selectFirstItemInList;
      NotifyCollectionChangedEventArgs = notifyCollectionChangedEventArgs;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// The setters are private, so both values stay exactly as passed, and a null is kept as null.
    /// </summary>
    public NotifyCollectionChangedEventArgs NotifyCollectionChangedEventArgs { get; private set; }

    public bool SelectFirstItemInList { get; private set; }

    #endregion Properties
  }
}
