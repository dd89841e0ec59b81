/*
 * Exposes the paths a legacy configuration step works with, read-only through
 * ILegacyConfigurationFile, plus a flag for update-mode provisioning. The paths are the XgRawPath
 * and PdataPath values, the install location, and the XabIni, SiFileDBIni and SidexisIni files
 * with a template path beside each. The NgMgm XML file path is included as well.
 */
namespace VelnoLin.Business.Provisioning.Requests {
    using Infrastructure.Core.IO;

    using Contracts;

    using Extensions;

    using JobEngine.ActionSteps;

    public class LegacyConfigurationFileRequest : IActionRequest, ILegacyConfigurationFile {
        private readonly string    _xgRawPath;
        private readonly string    _pdataPath;
        private readonly string    _installLocation;
		/// <summary>
		/// Each ini target path sits next to its template path field, while the NgMgm XML path has
		/// no template partner.
		/// </summary>
		private readonly string    _filePathXabIni;
		private readonly string    _filePathXabIniTemplate;
		private readonly string    _filePathSiFileDBIni;
		private readonly string    _filePathSiFileDBIniTemplate;
		private readonly string    _filePathSidexisIni;
		private readonly string    _filePathSidexisIniTemplate;
		private readonly string    _filePathNgMgmXml;
        private readonly bool    _isProvisioningModeUpdate;

        public string XgRawPath => this._xgRawPath;

        public string PdataPath => this._pdataPath;

        public string InstallLocation => this._installLocation;
        public string FilePathXabIni => this._filePathXabIni;

		public string FilePathXabIniTemplate => this._filePathXabIniTemplate;

		public string FilePathSiFileDBIni => this._filePathSiFileDBIni;

		public string FilePathSiFileDBIniTemplate => this._filePathSiFileDBIniTemplate;

		public string FilePathSidexisIni => this._filePathSidexisIni;

		public string FilePathSidexisIniTemplate => this._filePathSidexisIniTemplate;
        public string FilePathNgMgmXml => this._filePathNgMgmXml;

        public bool IsProvisioningModeUpdate => this._isProvisioningModeUpdate;

        public string ToLogMessageInternal() {
            // The cast makes the call bind to the ILegacyConfigurationFile overload of the log
            // formatter.
            return LogMessageExtensions.ToLogMessageInternal((ILegacyConfigurationFile)this);
        }
    }
}
