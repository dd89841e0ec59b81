/*
 * Reads an INI input file into typed properties. The file's folder and the file are checked first,
 * then the file is converted to an XML document whose Logon, Config, Patient and Info sections are
 * queried by XPath, and each setting falls back to a default when missing or unparsable. The
 * constructor runs one load, and the public parameterless InitializeFromFile reloads from the same
 * path, overwriting every property. Some defaults are the properties' current values, so a reload
 * keeps earlier values for settings the file leaves out. Every load ends in a validation that
 * throws when the image path, file format or patient data are unusable.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Configuration.Contracts;
using WELVEZA.Helper;
using WELVEZA.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml;

namespace WELVEZA.Business
{
  public class WelvezaConfig
  {
    #region Fields

    private readonly IIniToXmlConverter _iniToXmlConverter;
    private readonly ILogger _logger;
    private readonly WelvezaInfo _welvezaInfo;
    private string _configImageDataPath;

    #endregion

    #region Constructors

    public WelvezaConfig([NotNull] IIniToXmlConverter iniToXmlConverter, [NotNull] ILoggerService loggerService, [NotNull] WelvezaInfo welvezaInfo)
    {
      _logger = loggerService?.GetLogger(GetType()) ?? throw new ArgumentNullException(nameof(loggerService));

      _iniToXmlConverter = iniToXmlConverter ?? throw new ArgumentNullException(nameof(iniToXmlConverter));
      _welvezaInfo = welvezaInfo ?? throw new ArgumentNullException(nameof(welvezaInfo));

      // These starting values serve as the defaults for the ID, Regio and Type settings, because
      // the load passes each property's current value as its fallback.
      Patient_Id = string.Empty;
      Info_Regio = string.Empty;
      Info_Type = "X?";

      // Because the load runs here, a missing file can end the process, and invalid data throws
      // before the object is returned.
      InitializeFromFile(_welvezaInfo.WelvezaInFilePath);
    }

    #endregion

    #region Properties

    public string Logon_ClientName { get; private set; }

    public string Logon_ClientCode { get; private set; }

    /// <summary>
    /// Unlike the other properties, this one has a public setter, so callers may change the path
    /// after loading; a reload replaces it again.
    /// </summary>
    public string Config_ImageDataPath
    {
      get => _configImageDataPath;
      set => _configImageDataPath = value;
    }

    public int Config_fDoAutoPostProc { get; private set; }

    public bool Config_fAssure8Bit { get; private set; }

    public string Config_FileFormat { get; private set; }

    public string Patient_LastName { get; private set; }

    public string Patient_FirstName { get; private set; }

    public DateTime? Patient_Birthdate { get; private set; }

    public string Patient_Id { get; private set; }

    public string Info_Doc { get; private set; }

    public string Info_Regio { get; private set; }

    public string Info_Type { get; private set; }

    public int Info_XRayTime { get; private set; }

    public int Info_TubeVoltage { get; private set; }

    public int Info_TubeCurrent { get; private set; }

    #endregion

    #region Public

    public void InitializeFromFile()
    {
      InitializeFromFile(_welvezaInfo.WelvezaInFilePath);
    }

    #endregion

    #region Private

    /// <summary>
    /// Accepts only tif and bmp, in any case and with or without a leading dot; anything else
    /// becomes .tif. Example: "BMP" passes the check, becomes ".BMP", then ".bmp". "png" becomes
    /// ".tif".
    /// </summary>
    private string GetFileFormat(XmlDocument xmlConfig, string xPathBase)
    {
      var fileFormat = GetValueFromXmlDoc(xmlConfig, xPathBase, "FileFormat", ".tif");

      if (string.Compare(fileFormat, "tif", StringComparison.InvariantCultureIgnoreCase) != 0
          && string.Compare(fileFormat, ".tif", StringComparison.InvariantCultureIgnoreCase) != 0
          && string.Compare(fileFormat, "bmp", StringComparison.InvariantCultureIgnoreCase) != 0
          && string.Compare(fileFormat, ".bmp", StringComparison.InvariantCultureIgnoreCase) != 0)
      {
        fileFormat = ".tif";
      }

      if (!fileFormat.StartsWith("."))
      {
        fileFormat = "." + fileFormat;
      }

      fileFormat = fileFormat.ToLowerInvariant();

      return fileFormat;
    }

    /// <summary>
    /// The xpath must end with a slash because the setting step is appended directly, with the name
    /// placed between single quotes. The default is returned only when the node or its value
    /// attribute is absent. An empty value attribute comes back as an empty string.
    /// </summary>
    private string GetValueFromXmlDoc(XmlDocument xmlDoc, string xpath, string propertyName, string defaultValue)
    {
      xpath += "setting[@name = '" + propertyName + "']";
      var xNode = xmlDoc.SelectSingleNode(xpath);

      return xNode?.Attributes == null || xNode.Attributes["value"] == null
        ? defaultValue
        : xNode.Attributes["value"].Value;
    }

    /// <summary>
    /// Works like the string overload, but also returns the default when the value does not parse
    /// as an int, for example "abc" or "1.5".
    /// </summary>
    private int GetValueFromXmlDoc(XmlDocument xmlDoc, string xpath, string propertyName, int defaultValue)
    {
      xpath += "setting[@name = '" + propertyName + "']";
      var xNode = xmlDoc.SelectSingleNode(xpath);

      if (xNode?.Attributes == null || xNode.Attributes["value"] == null)
      {
        return defaultValue;
      }

      var xValueAttribute = xNode.Attributes["value"];
      return int.TryParse(xValueAttribute.Value, out var intValue)
        ? intValue
        : defaultValue;
    }

    private void InitializeFromFile(string configFilePath)
    {
      // This must run before Convert. When the folder or file is missing, it shows an error and
      // calls the shutdown handler instead of throwing.
      ShutdownIfConfigFileDoesNotExist();

      var xmlDoc = _iniToXmlConverter.Convert(configFilePath);

      var xpathBase = "//configuration/section[@name = 'Logon']/";
      Logon_ClientName = GetValueFromXmlDoc(xmlDoc, xpathBase, "ClientName", string.Empty);
      Logon_ClientCode = GetValueFromXmlDoc(xmlDoc, xpathBase, "ClientCode", string.Empty);

      xpathBase = "//configuration/section[@name = 'Config']/";
      // The default image folder is the folder that contains the input file.
      var defaultImageDataPath = Path.GetDirectoryName(configFilePath);
      var imageDataPath = GetValueFromXmlDoc(xmlDoc, xpathBase, "ImageDataPath", defaultImageDataPath);
      // The lookup returns a blank ImageDataPath setting as it is, so a blank value is replaced
      // here as well.
      if (string.IsNullOrWhiteSpace(imageDataPath))
      {
        imageDataPath = defaultImageDataPath;
      }

      // Check if environment variable is used!
      imageDataPath = Environment.ExpandEnvironmentVariables(imageDataPath);

      Config_ImageDataPath = imageDataPath.EnsurePostfixBackSlash();
      _logger.Debug(@"Config_ImageDataPath = '" + Config_ImageDataPath + @"'");

      // Defaults to 1 when the setting is missing or unparsable.
      Config_fDoAutoPostProc = GetValueFromXmlDoc(xmlDoc, xpathBase, "fDoAutoPostProc", 1);
      var fAssure8Bit = GetValueFromXmlDoc(xmlDoc, xpathBase, "fAssure8Bit", 0);
      // Only exactly 1 turns the flag on; 0, 2, -1 or an unparsable value leave it off.
      Config_fAssure8Bit = fAssure8Bit == 1;
      Config_FileFormat = GetFileFormat(xmlDoc, xpathBase);

      xpathBase = "//configuration/section[@name = 'Patient']/";
      Patient_LastName = GetValueFromXmlDoc(xmlDoc, xpathBase, "LastName", string.Empty);
      // Blank names are replaced by fixed placeholder names, so the name part of IsPatientValid
      // always passes after a load.
      if (string.IsNullOrWhiteSpace(Patient_LastName))
      {
        Patient_LastName =
          "WelvezaPatientLastName";
      }
      Patient_FirstName = GetValueFromXmlDoc(xmlDoc, xpathBase, "FirstName", string.Empty);
      if (string.IsNullOrWhiteSpace(Patient_FirstName))
      {
        Patient_FirstName = "WelvezaPatientFirstName";
      }
      Patient_Id = GetValueFromXmlDoc(xmlDoc, xpathBase, "ID", Patient_Id);
      var patientBirthdayText = GetValueFromXmlDoc(xmlDoc, xpathBase, "Birthdate", "19000101");
      // Only the exact form yyyyMMdd is accepted, for example "19851231". "1985-12-31" or
      // "19851331" fall back to 1 January 1900, so Patient_Birthdate is never null after a load.
      var isValidPatientBirthday = DateTime.TryParseExact(patientBirthdayText, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var validPatientBirthday);
      Patient_Birthdate = isValidPatientBirthday ? validPatientBirthday : new DateTime(1900, 01, 01);

      xpathBase = "//configuration/section[@name = 'Info']/";
      Info_Doc = GetValueFromXmlDoc(xmlDoc, xpathBase, "Doc", string.Empty);
      Info_Regio = GetValueFromXmlDoc(xmlDoc, xpathBase, "Regio", Info_Regio);
      Info_Type = GetValueFromXmlDoc(xmlDoc, xpathBase, "Type", Info_Type);
      // These int properties are 0 before the first load, so a missing or unparsable value gives 0
      // on the first load and keeps the previous value on a reload.
      Info_XRayTime = GetValueFromXmlDoc(xmlDoc, xpathBase, "XRayTime", Info_XRayTime);
      Info_TubeVoltage = GetValueFromXmlDoc(xmlDoc, xpathBase, "TubeVoltage", Info_TubeVoltage);
      Info_TubeCurrent = GetValueFromXmlDoc(xmlDoc, xpathBase, "TubeCurrent", Info_TubeCurrent);

      Validate();
    }

    /// <summary>
    /// A non-empty ID is enough on its own; otherwise the last name, first name and birthdate must
    /// all be set.
    /// </summary>
    private bool IsPatientValid()
    {
      if (!string.IsNullOrEmpty(Patient_Id))
      {
        return true;
      }

      if (!string.IsNullOrEmpty(Patient_LastName)
          && !string.IsNullOrEmpty(Patient_FirstName)
          && Patient_Birthdate.HasValue)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// The path is taken from the info object, not from a parameter. The folder is checked first so
    /// that a missing folder gets its own message. Both exceptions are caught in this same method,
    /// logged, shown in a message box, and then exit code 1 is passed to the shutdown handler.
    /// </summary>
    private void ShutdownIfConfigFileDoesNotExist()
    {
      try
      {
        var dir = Path.GetDirectoryName(_welvezaInfo.WelvezaInFilePath);

        if (!Directory.Exists(dir))
        {
          throw new FenterixMissingFolderException($"{Resources.Error_Shutdown_FolderInIniNotExisting} {dir}");
        }

        if (!File.Exists(_welvezaInfo.WelvezaInFilePath))
        {
          throw new FenterixMissingFileException($"{Resources.Error_Shutdown_InputFileNotExisting} {_welvezaInfo.WelvezaInFilePath}");
        }
      }
      catch (Exception exception)
      {
        _logger.Error("Exception while reading input file Welveza_in.ini :" + exception.Message);
        MessageBox.Show(exception.Message, ApplicationInfo.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        ShutdownHandler.ShutdownWelvezaAndProxy(1);
      }
    }

    /// <summary>
    /// Runs at the end of every load, after all properties have been assigned, so it checks the
    /// final values including the defaults.
    /// </summary>
    private void Validate()
    {
      if (!string.IsNullOrWhiteSpace(Config_ImageDataPath)
          && !string.IsNullOrWhiteSpace(Config_FileFormat)
          && IsPatientValid())
      {
        return;
      }

      throw new FenterixInvalidArgumentException("[Validate] Invalid initialization data: Check image data, file format and patient data!");
    }

    #endregion
  }
}
