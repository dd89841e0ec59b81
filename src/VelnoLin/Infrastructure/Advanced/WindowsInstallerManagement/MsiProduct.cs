/*
 * Holds a set of installer product attributes as independent, mutable values with no behavior of
 * its own. Each public property reads and writes exactly one private backing field, with no
 * validation, conversion or change notification. Nothing is computed here, so every value is
 * whatever a caller assigned, and a fresh instance reports null for every property until it is
 * filled.
 */
using System;

namespace VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement;
public class MsiProduct
{
	/// <summary>
	/// Nullable so that "not known" (null) stays distinct from an explicit false; readers must
	/// handle all three states.
	/// </summary>
	private bool? _allowsLeastPrivilegePatching;

	private MsiAssignmentType? _AssignmentType;

	private string _HelpLink;

	private string _HelpTelephone;

	/// <summary>
	/// Stays null until set, since no default date is supplied; consumers should not treat null as
	/// a real date.
	/// </summary>
	private DateTime? _InstallDate;

	private string _InstalledLanguage;

	private string _InstalledProductName;

	private string _InstallLocation;

	private string _InstallSource;

	private MsiInstanceType? _InstanceType;

	private string _Language;

	private string _LocalPackage;

	private string _PackageCode;

	private string _PackageName;

	private string _ProductCode;

	private string _ProductIcon;

	private string _ProductId;

	private string _ProductName;

	private string _Publisher;

	private string _RegisteredCompany;

	private string _RegisteredOwner;

	private string _Transforms;

	private string _Version;

	/// <summary>
	/// VersionMajor and VersionMinor are stored apart from Version and VersionString, and assigning
	/// one never updates the others. For example, setting Version to "5.2" leaves VersionMajor null
	/// until 5 is assigned separately, so whoever fills the object must keep them consistent.
	/// </summary>
	private int? _VersionMajor;

	private int? _VersionMinor;

	private string _VersionString;

	private string _UrlInfoAbout;

	private string _UrlUpdateInfo;

	/// <summary>
	/// The setter stores the value as given, so assigning null overwrites a previously known value.
	/// </summary>
	public bool? AllowsLeastPrivilegePatching
	{
		get
		{
			return _allowsLeastPrivilegePatching;
		}
		set
		{
			_allowsLeastPrivilegePatching = value;
		}
	}

	public MsiAssignmentType? AssignmentType
	{
		get
		{
			return _AssignmentType;
		}
		set
		{
			_AssignmentType = value;
		}
	}

	public string HelpLink
	{
		get
		{
			return _HelpLink;
		}
		set
		{
			_HelpLink = value;
		}
	}

	public string HelpTelephone
	{
		get
		{
			return _HelpTelephone;
		}
		set
		{
			_HelpTelephone = value;
		}
	}

	public DateTime? InstallDate
	{
		get
		{
			return _InstallDate;
		}
		set
		{
			_InstallDate = value;
		}
	}

	public string InstalledLanguage
	{
		get
		{
			return _InstalledLanguage;
		}
		set
		{
			_InstalledLanguage = value;
		}
	}

	public string InstalledProductName
	{
		get
		{
			return _InstalledProductName;
		}
		set
		{
			_InstalledProductName = value;
		}
	}

	public string InstallLocation
	{
		get
		{
			return _InstallLocation;
		}
		set
		{
			_InstallLocation = value;
		}
	}

	public string InstallSource
	{
		get
		{
			return _InstallSource;
		}
		set
		{
			_InstallSource = value;
		}
	}

	public MsiInstanceType? InstanceType
	{
		get
		{
			return _InstanceType;
		}
		set
		{
			_InstanceType = value;
		}
	}

	public string Language
	{
		get
		{
			return _Language;
		}
		set
		{
			_Language = value;
		}
	}

	public string LocalPackage
	{
		get
		{
			return _LocalPackage;
		}
		set
		{
			_LocalPackage = value;
		}
	}

	public string PackageCode
	{
		get
		{
			return _PackageCode;
		}
		set
		{
			_PackageCode = value;
		}
	}

	public string PackageName
	{
		get
		{
			return _PackageName;
		}
		set
		{
			_PackageName = value;
		}
	}

	/// <summary>
	/// Stored as plain text with no format check, so two instances for the same product compare
	/// equal as strings only if callers supplied identical text.
	/// </summary>
	public string ProductCode
	{
		get
		{
			return _ProductCode;
		}
		set
		{
			_ProductCode = value;
		}
	}

	public string ProductIcon
	{
		get
		{
			return _ProductIcon;
		}
		set
		{
			_ProductIcon = value;
		}
	}

	public string ProductId
	{
		get
		{
			return _ProductId;
		}
		set
		{
			_ProductId = value;
		}
	}

	public string ProductName
	{
		get
		{
			return _ProductName;
		}
		set
		{
			_ProductName = value;
		}
	}

	public string Publisher
	{
		get
		{
			return _Publisher;
		}
		set
		{
			_Publisher = value;
		}
	}

	public string RegisteredCompany
	{
		get
		{
			return _RegisteredCompany;
		}
		set
		{
			_RegisteredCompany = value;
		}
	}

	public string RegisteredOwner
	{
		get
		{
			return _RegisteredOwner;
		}
		set
		{
			_RegisteredOwner = value;
		}
	}

	public string Transforms
	{
		get
		{
			return _Transforms;
		}
		set
		{
			_Transforms = value;
		}
	}

	public string Version
	{
		get
		{
			return _Version;
		}
		set
		{
			_Version = value;
		}
	}

	public int? VersionMajor
	{
		get
		{
			return _VersionMajor;
		}
		set
		{
			_VersionMajor = value;
		}
	}

	public int? VersionMinor
	{
		get
		{
			return _VersionMinor;
		}
		set
		{
			_VersionMinor = value;
		}
	}

	public string VersionString
	{
		get
		{
			return _VersionString;
		}
		set
		{
			_VersionString = value;
		}
	}

	public string UrlInfoAbout
	{
		get
		{
			return _UrlInfoAbout;
		}
		set
		{
			_UrlInfoAbout = value;
		}
	}

	/// <summary>
	/// Like every other string property here, this accepts null or empty values unchanged.
	/// </summary>
	public string UrlUpdateInfo
	{
		get
		{
			return _UrlUpdateInfo;
		}
		set
		{
			_UrlUpdateInfo = value;
		}
	}
}
