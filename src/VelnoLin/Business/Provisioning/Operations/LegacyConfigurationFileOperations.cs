/*
 * Generates or updates legacy INI and XML configuration files for an installation described by an
 * ILegacyConfigurationFile request. ExecuteInternal validates the request and then takes one of
 * two paths. In normal mode it ensures the XGRaw folder exists and builds xab.ini, sifiledb.ini
 * and sidexis.ini from templates. In update mode it only appends a restart argument to one item's
 * command line in an XML file. Every template goes through one helper that swaps "<% Key %>"
 * markers for values, and each builder then rereads its output and throws ProvisioningException if
 * markers remain.
 */
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.Provisioning.Operations
{
public abstract class LegacyConfigurationFileOperations
{
#region Methods

    /// <summary>
    /// Cancellation is checked only once, before any file work, so a later cancel does not stop the
    /// steps. The folder step runs before xab.ini because that file's XGRaw placeholder takes the
    /// folder path. A throw from any step leaves files written by earlier steps in place.
    /// </summary>
    public static void ExecuteInternal(ILegacyConfigurationFile request, CancellationToken cancellationToken)
    {
        LegacyConfigurationFileValidation.Assert(request);
        cancellationToken.ThrowIfCancellationRequested();

        if (!request.IsProvisioningModeUpdate)
        {
            AssureExistenceOfXGRawFolder(request);
            BuildXabIniIfNotExisting(request);
            BuildNewOrModifySiFileDBIni(request);
            BuildNewOrModifySidexisIni(request);
        }
        else
        {
            ModifyNgmgmXml(request);
        }
    }

    /// <summary>
    /// Finds the first ITEM whose ID child equals itemId and appends each argument to its CMDLINE
    /// text, separated by one space, unless the text already contains that argument as a
    /// case-insensitive substring. It returns true only when something was appended, so the caller
    /// saves only on change. For example, "app.exe" becomes "app.exe -Restart=1" on the first run,
    /// and the second run returns false. It also returns false when no matching node exists.
    /// </summary>
    private static bool AddCommandLineArgumentsToItem(object itemId, IEnumerable<string> arguments, object ngmgmXml)
    {
        var commandLineNode = ((XmlNode) ngmgmXml).SelectSingleNode($"/ITEMS/ITEM[ID='{(string) itemId}']/CMDLINE");

        if (commandLineNode == null)
        {
            return false;
        }

        var result = false;
        foreach (var argument in arguments)
        {
            if (commandLineNode.InnerText.IndexOf(argument, StringComparison.InvariantCultureIgnoreCase) < 0)
            {
                commandLineNode.InnerText = $"{commandLineNode.InnerText} {argument}";
                result = true;
            }

        }

        return result;
    }

    private static void AssureExistenceOfXGRawFolder(object request)
    {
        // After creation the existence check is repeated, and a folder that still is not there
        // raises ProvisioningException.
        if (!Directory.Exists(((ILegacyConfigurationFile) request).XgRawPath))
        {
            Directory.CreateDirectory(((ILegacyConfigurationFile) request).XgRawPath);
            if (!Directory.Exists(((ILegacyConfigurationFile) request).XgRawPath))
            {
                throw new ProvisioningException("Couldn't create XGRaw folder.");
            }
        }
    }

    private static void BuildNewOrModifySidexisIni(object request)
    {
        var placeholders = BuildPlaceholderDictionary();
        // An existing sidexis.ini is used as input in place of the template, so a rerun keeps
        // earlier edits and only fills markers that are still left.
        var inputFilePath = ((ILegacyConfigurationFile) request).FilePathSidexisIniTemplate;

        if (File.Exists(((ILegacyConfigurationFile) request).FilePathSidexisIni))
        {
            inputFilePath = ((ILegacyConfigurationFile) request).FilePathSidexisIni;
        }

        // Path.Combine with a single argument yields that path unchanged.
        var outputFilePath = Path.Combine(((ILegacyConfigurationFile) request).FilePathSidexisIni);

        ReplacePlaceHolderInInputFileAndWriteBackToOutputFile(placeholders, inputFilePath, outputFilePath);

        // The check reads the output path, which the helper may have left untouched when nothing
        // changed.
        var content = File.ReadAllText(((ILegacyConfigurationFile) request).FilePathSidexisIni);

        // Only the EvvovikPath placeholder is checked here, unlike the other files, so other "<%
        // %>" markers in sidexis.ini do not cause a failure.
        if (content.Contains("<% EvvovikPath %>"))
        {
            throw new ProvisioningException(
                "The sidexis.ini still contains placeholders after provisioning!");
        }
    }

    private static void BuildNewOrModifySiFileDBIni(object request)
    {
        // Same reuse rule as sidexis.ini: the existing file wins over the template.
        var inputFilePath = ((ILegacyConfigurationFile) request).FilePathSiFileDBIniTemplate;

        if (File.Exists(((ILegacyConfigurationFile) request).FilePathSiFileDBIni))
        {
            inputFilePath = ((ILegacyConfigurationFile) request).FilePathSiFileDBIni;
        }

        var placeholders = new Dictionary<string, string>();
        // MachineName, ComputerName and StationName all receive the same machine name.
        placeholders.Add("MachineName", Environment.MachineName);
        placeholders.Add("ComputerName", Environment.MachineName);
        placeholders.Add("StationName", Environment.MachineName);
        placeholders.Add("SiominPath0", Path.Combine(((ILegacyConfigurationFile) request).PdataPath, "siomin.sdx"));
        placeholders.Add("SiominPath1",
            Path.Combine(((ILegacyConfigurationFile) request).PdataPath, "siomin1.sdx"));

        var outputFilePath = ((ILegacyConfigurationFile) request).FilePathSiFileDBIni;

        ReplacePlaceHolderInInputFileAndWriteBackToOutputFile(placeholders, inputFilePath, outputFilePath);

        var content = File.ReadAllText(((ILegacyConfigurationFile) request).FilePathSiFileDBIni);

        // Any leftover marker fails, including ones whose key is not in the dictionary above.
        if (content.Contains("<%") || content.Contains("%>"))
        {
            throw new ProvisioningException(
                "The sifiledb.ini still contains placeholders after provisioning!");
        }
    }

    private static Dictionary<string, string> BuildPlaceholderDictionary()
    {
        // SpecialFolderOption.Create applies only to the common application data folder itself;
        // the Evvovik\Log\Sidexis4 subfolders are only combined into the path, not created.
        var evvovikPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.Create), "Evvovik", "Log", "Sidexis4");
        return new Dictionary<string, string>
        {
            { "EvvovikPath", evvovikPath },
        };
    }

    private static void BuildXabIniIfNotExisting(object request)
    {
        // xab.ini is built only when it is absent, and an existing one is never rewritten.
        if (!File.Exists(((ILegacyConfigurationFile) request).FilePathXabIni))
        {
            var now = DateTime.Now;
            var placeholders = new Dictionary<string, string>();
            // Local time is used with zero padding, so the 5th of March gives DateDay "05" and
            // DateMonth "03".
            placeholders.Add("DateDay", now.Day.ToString("00"));
            placeholders.Add("DateMonth", now.Month.ToString("00"));
            placeholders.Add("DateYear", now.Year.ToString("0000"));
            placeholders.Add("TimeHours", now.Hour.ToString("00"));
            placeholders.Add("TimeMinutes", now.Minute.ToString("00"));
            placeholders.Add("TimeSeconds", now.Second.ToString("00"));
            placeholders.Add("MachineName", Environment.MachineName);
            placeholders.Add("XGRaw", ((ILegacyConfigurationFile) request).XgRawPath);

            var inputFilePath = ((ILegacyConfigurationFile) request).FilePathXabIniTemplate;
            var outputFilePath = ((ILegacyConfigurationFile) request).FilePathXabIni;

            ReplacePlaceHolderInInputFileAndWriteBackToOutputFile(placeholders, inputFilePath, outputFilePath);

            var content = File.ReadAllText(((ILegacyConfigurationFile) request).FilePathXabIni);

            if (content.Contains("<%") || content.Contains("%>"))
            {
                throw new ProvisioningException("The xab.ini still contains placeholders after provisioning!");
            }
        }
    }

    private static void ModifyNgmgmXml(object request)
    {
        // A blank path or a missing file ends the update silently without an error.
        if (string.IsNullOrWhiteSpace(((ILegacyConfigurationFile) request).FilePathNgMgmXml))
        {
            return;
        }

        if (!File.Exists(((ILegacyConfigurationFile) request).FilePathNgMgmXml))
        {
            return;
        }

        XmlDocument xmlDoc = new XmlDocument();

        xmlDoc.Load(((ILegacyConfigurationFile) request).FilePathNgMgmXml);

        // Saving only when an argument was added leaves the file untouched on repeated update
        // runs.
        if (AddCommandLineArgumentsToItem("NGAutoUpdate", new string[]{"-Restart=1"}, xmlDoc))
        {
            xmlDoc.Save(((ILegacyConfigurationFile) request).FilePathNgMgmXml);
        }
    }

    /// <summary>
    /// Reads the whole input into memory and replaces every occurrence of each marker in place.
    /// </summary>
    private static void ReplacePlaceHolderInInputFileAndWriteBackToOutputFile(IDictionary<string, string> placeholders, object filePathInput, object filePathOutput)
    {
        var fileContent = File.ReadAllText((string) filePathInput);
        var fileContentModified = new StringBuilder(fileContent);

        foreach (var placeholder in placeholders)
        {
            // Only the exact form with one space on each side of the key matches, so "<%Key%>"
            // stays unchanged.
            fileContentModified.Replace($"<% {placeholder.Key} %>", placeholder.Value);
        }

        // Output is written when it does not exist yet, or when the replacement changed something
        // and is non-empty, so an existing file with no placeholders is left untouched; the
        // caller's placeholder check still reads the output path afterwards.
        if (!File.Exists((string) filePathOutput) || (fileContentModified.ToString().IsNotNullOrEmpty() == true && fileContentModified.ToString() != fileContent))
        {
            // WriteAllText writes UTF-8 without a byte order mark, whatever the encoding of the
            // input file.
            File.WriteAllText((string) filePathOutput, fileContentModified.ToString());
        }
    }

#endregion Methods
}
}
