/*
 * Versionable configuration holding a public last-run time and a string-to-string dictionary named
 * SiFileDbIni_EmigrationSection. The constructor creates the dictionary empty, and the setter can
 * replace it. ToString lists every dictionary entry under a header line.
 */
using System;
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Emigration
{
    public class EmigrationConfiguration : IVersionableConfiguration
    {
        public DateTime LastRunDateTime;

        public EmigrationConfiguration()
        {
            SiFileDbIni_EmigrationSection = new SerializableDictionary<string, string>();
        }

        public string TypeIdentifier => nameof(EmigrationConfiguration);

        public SerializableDictionary<string, string> SiFileDbIni_EmigrationSection { get; set; }

        public override string ToString()
        {
            var result = "SiFileDbIni_EmigrationSection:\r\n";

            foreach (KeyValuePair<string, string> keyValuePair in SiFileDbIni_EmigrationSection)
            {
                // Example: entries A=1 and B=2 give the header, then "  A = 1" and "  B = 2", each
                // followed by CRLF.
                result += "  " + keyValuePair.Key + " = " + keyValuePair.Value + "\r\n";
            }
            return result;
        }
    }
}
