/*
 * Maps workspace type names to icon URIs, with a later registration replacing an earlier one, and
 * falls back to a built-in default image for names never registered.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    public class MediaSessionIconRegistrar : IMediaSessionIconRegistrar
    {
        /// <summary>
        /// Keys use the default string comparer, so lookups are case-sensitive.
        /// </summary>
        private readonly Dictionary<string, Uri> _lookup = new Dictionary<string, Uri>();

        public void RegisterIconForWorkspaceType(string workspaceLogicalTypeName, Uri iconSource)
        {
	        _lookup[workspaceLogicalTypeName] = iconSource;
        }

        public Uri GetIconForWorkspaceTypeOrDefault(string workspaceLogicalTypeName)
        {
            if(_lookup.TryGetValue(workspaceLogicalTypeName, out var imageUri))
                return imageUri;

            // An unregistered name gets a freshly built pack URI on each call, and the lookup is
            // left unchanged.
            return new Uri("pack://application:,,,/Fenterix;component/VelnoLin.Business.MediaManagement/MediaSession/Resources/WorkspaceDefaultIcon.png");
        }
   }
}
