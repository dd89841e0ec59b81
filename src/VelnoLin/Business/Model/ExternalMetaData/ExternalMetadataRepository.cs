using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.ExternalMetaData.Namespace;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.IO;

namespace VelnoLin.Business.Model.ExternalMetaData
{
   /// <summary>
   /// A single instance serves every call, so the shared index and its worker thread are created
   /// once.
   /// </summary>
   [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
   public class ExternalMetadataRepository : IExternalMetadataRepository
   {
      private readonly string _mediaSharePath;
      private readonly DirectoryIndexQueingWrapper _directoryIndex;

      /// <summary>
      /// The index holds the target folders of both metadata systems on the media share (Metadata\namespace\bucket\guid,
      /// Metadata.KeyValueStore\bucket\guid), kept up to date by the share's folder events.
      /// </summary>
      public ExternalMetadataRepository(IMediaShare mediaShare, IDirectoryWatcher directoryWatcher)
      {
         _mediaSharePath = mediaShare.UncPath;
         _directoryIndex = new DirectoryIndexQueingWrapper(directoryWatcher);
         _directoryIndex.AddPath(Path.Combine(_mediaSharePath, PathGenerator.RootPath), 2);
         _directoryIndex.AddPath(Path.Combine(_mediaSharePath, KeyValue.KeyValueStore.RootPath), 1);
      }

      /// <summary>
      /// Key-value results come first, then SQL results.
      /// </summary>
      public string[] FindAllPathsForTargets(Guid[] guids)
      {
         string[] sqlPaths = new string[0];

         string[] keyValueStorePaths = FindSubPathsForTargets(guids, MetadataSystem.KeyValueStore);
         string[] sqlStoragePaths = FindSubPathsForTargets(guids, MetadataSystem.Sql);

         // Combine the arrays to a single IEnumerable.
         var combined = sqlPaths
            .Concat(keyValueStorePaths)
            .Concat(sqlStoragePaths);

         // Return as array.
         return combined.ToArray();
      }

      public string[] FindSubPathsForTargets(Guid[] guids, MetadataSystem metadataSystem)
      {
         string metadataRootPath = GetMetadataSystemsPath(metadataSystem);


         // Format "D" gives the lowercase hyphenated form, which is matched against folder names
         // ignoring case.
         List<string> stringGuids = guids.Select(guid => guid.ToString("D")).ToList();


         // Get only directories that have an starting path of the metadata path, and an ending path, that is a guid inside the list of guids.
         return _directoryIndex
            .GetFlatDirectoryFullNames()
            .Where(directoryName => directoryName.StartsWith(metadataRootPath, StringComparison.InvariantCultureIgnoreCase))
            .Where(path => stringGuids.Contains(Path.GetFileName(path), StringComparer.InvariantCultureIgnoreCase))
            .SelectMany(path => Directory.GetFiles(path, "*.*", SearchOption.AllDirectories))
            .Select(ToVirtualPath)
            .ToArray();
      }

      /// <summary>
      /// Return all KVS MetadataStreamPath in file system for a target.
      /// </summary>
      public string[] FindAllMetadataStreamsForTarget(string namespaceName, Guid guid)
      {
         // With no metadata root there is nothing to list, and returning early avoids an exception
         // from GetFiles.
         var metadataRootPath = Path.Combine(_mediaSharePath, "Metadata");
         if (!Directory.Exists(metadataRootPath))
            return new string[0];

         // The following path is not relevant for locating the metadata directory
         var streamPath = new PathGenerator().GetVirtualPathForStream(namespaceName, guid, "IRRELEVANT", 0, "IRRELEVANT");
         // Only the folder part of the generated path is used, so the placeholder file name,
         // number and suffix have no effect.
         var directory = Path.GetDirectoryName(streamPath);

         return Directory
            .GetFiles(Path.Combine(_mediaSharePath, directory), "*.metadata.stream", SearchOption.TopDirectoryOnly)
            .Select(ToVirtualPath)
            .ToArray();
      }

      private string ToVirtualPath(string fullPath)
      {
         // Expects a path under the share. For example, share "D:\Media" and
         // "D:\Media\Metadata\a.txt" give "Metadata\a.txt".
         return fullPath.Substring(_mediaSharePath.Length).TrimStart('\\', Path.DirectorySeparatorChar);
      }

      /// <summary>
      /// Get Full Path for KVS or SQL MetadataSystem
      /// </summary>
      private string GetMetadataSystemsPath(MetadataSystem metadataSystem)
      {
         string metadataRootPath;
         if (metadataSystem == MetadataSystem.KeyValueStore)
         {
            metadataRootPath = "Metadata.KeyValueStore";
         }
         else if (metadataSystem == MetadataSystem.Sql)
         {
            metadataRootPath = "Metadata";
         }
         else
         {
            throw new ArgumentOutOfRangeException(nameof(metadataSystem), metadataSystem, null);
         }

         metadataRootPath = Path.Combine(_mediaSharePath, metadataRootPath);
         // A trailing separator keeps the prefix match on whole folder names.
         if (!metadataRootPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            metadataRootPath += Path.DirectorySeparatorChar;

         return metadataRootPath;
      }
   }
}
