/*
 * Resolves file paths and plugin-folder paths against an install folder and a data folder taken
 * from SpecialNameRepository. Both folders are read lazily: the first BuildFilePath or
 * ProvidePluginDirectory call runs a stored action that fills the fields and then swaps itself for
 * a no-op, so later repository changes are not seen.
 */
using System;
using System.IO;
using VelnoLin.Tools.Documents;

namespace SIDEXISNG {
    public class FileSystemFacade {
        private string _sidexisPath;
        private string _pdataPath;
        private Action _initializeFileSystemFacade;

        public FileSystemFacade(SpecialNameRepository specialNameRepository) {
            _initializeFileSystemFacade = CreateInitializeAction(specialNameRepository);
        }

        public FilePath BuildFilePath(string strFile) {
            _initializeFileSystemFacade();

            // A path that already exists, whether absolute or relative to the current directory,
            // is used unchanged; only after that do the fallbacks apply.
            if (File.Exists(strFile))
                return new FilePath(strFile);

            if (String.Compare(strFile, "xab.ini", StringComparison.OrdinalIgnoreCase) == 0)
                return new FilePath(Path.Combine(_pdataPath, "xab.ini"));

            // Any other name is taken relative to the install folder; if that folder could not be
            // found it is empty, and Path.Combine returns the name as given.
            return new FilePath(Path.Combine(_sidexisPath, strFile));
        }

        public string ProvidePluginDirectory(string requestedName, string clsid) {
            _initializeFileSystemFacade();

            var foundDirectory = FindPluginDirectory(requestedName, clsid);
            if (foundDirectory != null) {
                return foundDirectory;
            }

            var pluginsDirectory = Path.Combine(_pdataPath, "Plugins");
            var pluginPath = Path.Combine(pluginsDirectory, requestedName);
            var pluginClsidPath = Path.Combine(pluginsDirectory, clsid);

            // This is only reached when no match exists. A free requested-name folder is created,
            // but if a folder with that name already holds another Clsid or no ident.ini, the
            // Clsid itself becomes the folder name.
            if (!Directory.Exists(pluginPath)) {
                return CreatePluginPath(pluginPath, clsid);
            }
            return CreatePluginPath(pluginClsidPath, clsid);
        }

        private string FindPluginDirectory(string requestedName, string clsid) {
            var pluginsDirectory = Path.Combine(_pdataPath, "Plugins");

            var pluginPath = Path.Combine(pluginsDirectory, requestedName);
            var pluginClsidPath = Path.Combine(pluginsDirectory, clsid);
            // A folder named after the Clsid is accepted without reading its ident.ini.
            if (Directory.Exists(pluginClsidPath)) {
                return pluginClsidPath;
            }

            if (Directory.Exists(pluginPath) && File.Exists(Path.Combine(pluginPath, "ident.ini"))) {
                var iniFile = Path.Combine(pluginPath, "ident.ini");
                // A requestedName folder without ident.ini is not accepted; the
                // Clsid comparison is case-sensitive.
                using (var stream = new FilePath(iniFile).VerifyReadableStream()) {
                    var actualClsid = stream.LoadIniDocument()
                        .ReadSingleValue("Identification", "Clsid");
                    if (clsid.Equals(actualClsid)) {
                        return pluginPath;
                    }
                }
            }

            return null;
        }

        private static string CreatePluginPath(string path, string clsid) {
            // CreateDirectory is a no-op for an existing folder; ident.ini then records only the
            // Clsid.
            Directory.CreateDirectory(path);
            var iniDocument = new IniDocument();
            iniDocument.WriteSingleValue("Identification", "Clsid", clsid);
            var tempPath = new FilePath(path + "\\ident.ini");
            iniDocument.Save(tempPath.CompletePath);
            return path;
        }

        private Action CreateInitializeAction(SpecialNameRepository specialNameRepository) {
            return () => {
                _sidexisPath = specialNameRepository.SidexisPath;
                _pdataPath = specialNameRepository.DBDataPath;
                _initializeFileSystemFacade = () => { };
            };
        }
    }
}
