using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace VelnoLin.Common.PackageDeployment
{
   /// <summary>
   /// Reads the packages of a deployment folder: each package is a folder named like the package that holds its
   /// manifest.xml (on the server beside the package's zip, on a client among its extracted files).
   /// </summary>
   internal class PackageHelper : IPackageHelper
   {
      public List<PackageProbingResult> Probe(string directory)
      {
         return Directory.GetDirectories(directory)
            .Select(packageDirectory => Path.Combine(packageDirectory, ServerPackageManager.ManifestFileName))
            .Where(File.Exists)
            .Select(manifestFile => new PackageProbingResult
            {
               PackageName = Path.GetFileName(Path.GetDirectoryName(manifestFile)),
               ManifestFilename = manifestFile,
               Manifest = ManifestSerialization.DeserializeManifest(File.ReadAllBytes(manifestFile))
            })
            .ToList();
      }

      public ManifestInfo LoadManifestFromZippedPackage(byte[] zippedPackage)
      {
         using (var archive = new ZipArchive(new MemoryStream(zippedPackage), ZipArchiveMode.Read))
         {
            var entry = archive.Entries.FirstOrDefault(e => string.Equals(e.FullName, ServerPackageManager.ManifestFileName, System.StringComparison.OrdinalIgnoreCase))
               ?? throw new InvalidDataException($"The package holds no {ServerPackageManager.ManifestFileName}.");
            using (var stream = entry.Open())
            using (var memory = new MemoryStream())
            {
               stream.CopyTo(memory);
               return ManifestSerialization.DeserializeManifest(memory.ToArray());
            }
         }
      }
   }
}
