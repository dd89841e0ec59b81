// Part of the SMO stand-in (see ServerConnection.cs): reading and verifying backup files, with RESTORE HEADERONLY
// and RESTORE VERIFYONLY. No restore itself: the code restores with its own T-SQL.
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Restore
    {
        public BackupDeviceList Devices { get; } = new BackupDeviceList();

        public string Database { get; set; }

        public DataTable ReadBackupHeader(Server srv)
        {
            using (var command = CreateCommand(srv, "RESTORE HEADERONLY FROM "))
            using (var adapter = new SqlDataAdapter(command))
            {
                var header = new DataTable();
                adapter.Fill(header);
                return header;
            }
        }

        public bool SqlVerify(Server srv, bool loadHistory, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                using (var command = CreateCommand(srv, "RESTORE VERIFYONLY FROM ", loadHistory ? " WITH LOADHISTORY" : string.Empty))
                {
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (SqlException e)
            {
                errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>Verifies the newest backup set of <see cref="Database"/> of the asked kind in the devices.</summary>
        public bool SqlVerifyLatest(Server srv, SqlVerifyAction sqlVerifyAction)
        {
            var latest = ReadBackupHeader(srv).Rows.Cast<DataRow>()
                .Where(row => string.Equals(row["DatabaseName"] as string, Database, System.StringComparison.OrdinalIgnoreCase)
                              && System.Convert.ToInt32(row["BackupType"]) == (int)sqlVerifyAction)
                .Select(row => (int?)System.Convert.ToInt32(row["Position"]))
                .Max();
            if (latest == null)
                return false;
            try
            {
                using (var command = CreateCommand(srv, "RESTORE VERIFYONLY FROM ", " WITH FILE = @position"))
                {
                    command.Parameters.AddWithValue("@position", latest.Value);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (SqlException)
            {
                return false;
            }
        }

        private SqlCommand CreateCommand(Server srv, string statement, string options = "")
        {
            var devices = Devices.Select((device, i) => ("@device" + i, (object)device)).ToArray();
            return srv.ConnectionContext.CreateCommand(
                statement + string.Join(", ", devices.Select(d => "DISK = " + d.Item1)) + options, devices);
        }
    }

    public class BackupDeviceList : List<string>
    {
        public void AddDevice(string name, DeviceType deviceType) => Add(name);
    }

    public enum DeviceType
    {
        File
    }

    /// <summary>The kind of backup set to verify, by the BackupType numbers of RESTORE HEADERONLY.</summary>
    public enum SqlVerifyAction
    {
        VerifyDatabase = 1
    }
}
