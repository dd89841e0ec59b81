/*
 * Holds a mutable set of locale settings: date formatting and string comparison rules for the
 * database, kept apart from a local culture. Each property reads or writes its field directly,
 * with no checks.
 */
using System.Globalization;

namespace VelnoLin.Business.PatientManagement.PatientList;

internal sealed class LocaleInfo
{
    /// <summary>
    /// Null until assigned, like the other reference-typed fields, so readers must set it first.
    /// </summary>
    private DateTimeFormatInfo databaseDateTimeFormat;

    private CompareInfo databaseCompareInfo;

    /// <summary>
    /// Starts as CompareOptions.None unless assigned.
    /// </summary>
    private CompareOptions databaseCompareOptions;

    private CultureInfo localCulture;

    public DateTimeFormatInfo DatabaseDateTimeFormat
    {
        get
        {
            return databaseDateTimeFormat;
        }
        set
        {
            databaseDateTimeFormat = value;
        }
    }

    public CompareInfo DatabaseCompareInfo
    {
        get
        {
            return databaseCompareInfo;
        }
        set
        {
            databaseCompareInfo = value;
        }
    }

    public CompareOptions DatabaseCompareOptions
    {
        get
        {
            return databaseCompareOptions;
        }
        set
        {
            databaseCompareOptions = value;
        }
    }

    /// <summary>
    /// Nothing here keeps this in step with the database settings.
    /// </summary>
    public CultureInfo LocalCulture
    {
        get
        {
            return localCulture;
        }
        set
        {
            localCulture = value;
        }
    }
}
