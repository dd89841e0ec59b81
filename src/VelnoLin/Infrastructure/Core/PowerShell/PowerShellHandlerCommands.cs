/*
 * Extension methods that query or mount disk images through a PowerShellHandler. Each builds one
 * pipeline, runs it and returns the last output line, or null when there is none. Paths are quoted
 * with ToLiteral first.
 */
using System.Linq;

namespace VelnoLin.Infrastructure.Core.PowerShell
{
    public static class PowerShellHandlerCommands
    {
        public static string GetDriveLetter(this PowerShellHandler ps, string isoPath)
        {
            var result = ps.ExecuteCommand(
                "Get-DiskImage -ImagePath " + ToLiteral(isoPath) +
                " | Get-Volume | select -ExpandProperty DriveLetter");
            return result.LastOrDefault();
        }

        public static string GetIsoImagePath(this PowerShellHandler ps, char driveLetter)
        {
            var result = ps.ExecuteCommand(
                string.Format("Get-Volume -DriveLetter {0} | Get-DiskImage | select -ExpandProperty ImagePath",
                    driveLetter));
            return result.LastOrDefault();
        }

        public static string MountIsoImage(this PowerShellHandler ps, string isoPath)
        {
            var result = ps.ExecuteCommand(
                "Mount-DiskImage -ImagePath " + ToLiteral(isoPath) + " | Get-Volume | select -ExpandProperty DriveLetter");
            return result.LastOrDefault();
        }

        /// <summary>
        /// Builds a single-quoted PowerShell literal: null becomes '' and each quote character,
        /// including the typographic single quotes PowerShell also accepts, is doubled, so O'Brien
        /// becomes 'O''Brien'.
        /// </summary>
        private static string ToLiteral(string value)
        {
            var escaped = (value ?? string.Empty)
                .Replace("'", "''")
                .Replace("\u2018", "\u2018\u2018")
                .Replace("\u2019", "\u2019\u2019")
                .Replace("\u201A", "\u201A\u201A")
                .Replace("\u201B", "\u201B\u201B");
            return "'" + escaped + "'";
        }
    }
}
