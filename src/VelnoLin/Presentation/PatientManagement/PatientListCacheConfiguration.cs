using System;

using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.PatientManagement;

namespace VelnoLin.Presentation.PatientManagement
{
  /// <summary>
  /// Representation of the configuration of the patient list data access cache.
  /// </summary>
  [Serializable]
  public class PatientListCacheConfiguration :
    IVersionableSidexisConfiguration
  {
    #region Fields

    /// <summary>
    /// Number of pages to load before and after the pages currently displayed in the user interface.
    /// </summary>
    private int _halfCacheSizeInPages;

    /// <summary>
    /// Number of data items to load per page.
    /// </summary>
    private int _pageSize;

    #endregion

    #region Construction and destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="PatientListCacheConfiguration" /> class.
    /// </summary>
    public PatientListCacheConfiguration()
    {
      // Assigning through the properties rather than the fields applies the same clamping to the
      // defaults as to any value set later.
      HalfCacheSizeInPages = PatientListDefinitions.DefaultHalfCacheSizeInPages;
      PageSize = PatientListDefinitions.DefaultPageSize;
    }

    #endregion

    #region Interface IConfiguration

    /// <summary>
    /// Gets the type identifier of the configuration item.
    /// </summary>
    /// <remarks>
    /// Arbitrary but unique value that will be used when persisting
    /// instances of this configuration type.
    /// </remarks>
    /// <value>The type identifier.</value>
    public string TypeIdentifier
    {
      // This string is the persisted type key, so changing it would leave previously stored
      // instances of this configuration unmatched.
      get { return "PatientListCacheConfiguration"; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is relevant for notification.
    /// </summary>
    /// <remarks>
    /// Some configuration items might change over time.
    /// Should such a modification be of (global) interest to other parts of the
    /// system, this property indicate that.
    /// </remarks>
    /// <value>
    /// 	<c>true</c> if this instance is relevant for notification; otherwise, <c>false</c>.
    /// </value>
    public bool IsRelevantForNotification
    {
      get { return false; }
    }

    #endregion

    #region Property accessors

    /// <summary>
    /// Gets or sets the number of pages to load before and after the pages currently displayed in the user interface.
    /// </summary>
    /// <value>The size of the half cache in pages.</value>
    public int HalfCacheSizeInPages
    {
      get { return _halfCacheSizeInPages; }
      // The value is clamped to the minimum and maximum half cache sizes, so any int, including
      // zero or negatives, ends up within range. With a half size of 2, two pages are loaded on
      // each side of the visible pages.
      set { _halfCacheSizeInPages = Math.Min(PatientListDefinitions.MaximumHalfCacheSizeInPages, Math.Max(value, PatientListDefinitions.MinimumHalfCacheSizeInPages)); }
    }

    /// <summary>
    /// Gets or sets the number of data items to load per page.
    /// </summary>
    /// <value>The size of the page.</value>
    public int PageSize
    {
      get { return _pageSize; }
      // The value is clamped to the minimum and maximum page sizes, so callers never see a page
      // size outside that range.
      set { _pageSize = Math.Min(PatientListDefinitions.MaximumPageSize, Math.Max(value, PatientListDefinitions.MinimumPageSize)); }
    }

    #endregion
  }
}
