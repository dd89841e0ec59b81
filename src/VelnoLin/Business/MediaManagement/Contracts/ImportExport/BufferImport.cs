/*
 * Splits a flat map of named binary buffers into four lookups by key prefix, stripping the prefix
 * so callers query by the bare name. Keys that match none of the prefixes are dropped, and since
 * no prefix begins another, each buffer lands in at most one lookup. The lookups are filled once
 * in the constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    public class BufferImport
    {
        private readonly Dictionary<string, byte[]> _descriptorIcons;
        private readonly Dictionary<string, byte[]> _chunks;
        private readonly Dictionary<string, byte[]> _extensionMedia;
        private readonly Dictionary<string, byte[]> _extensionPreviews;

        public BufferImport(IDictionary<string, byte[]> buffers)
        {
            _descriptorIcons = GetBuffersAndRemovePrefix(buffers, "DESCRIPTOR_ICON_");
            _chunks = GetBuffersAndRemovePrefix(buffers, "CHUNK_");
            _extensionMedia = GetBuffersAndRemovePrefix(buffers, "EXTENSION_MEDIA_");
            _extensionPreviews = GetBuffersAndRemovePrefix(buffers, "EXTENSION_PREVIEW_");
        }

        /// <summary>
        /// For example, the key CHUNK_abc goes into the chunk lookup as abc; stripped keys stay
        /// unique because every selected key carries the same prefix.
        /// </summary>
        private static Dictionary<string, byte[]> GetBuffersAndRemovePrefix(IDictionary<string, byte[]> buffers, string prefix)
        {
            return buffers
                .Where(it => it.Key.StartsWith(prefix))
                .ToDictionary(kvp => kvp.Key.Remove(0, prefix.Length), kvp => kvp.Value);
        }

        public byte[] GetDescriptorIcon(string logicalName)
        {
            if (!_descriptorIcons.ContainsKey(logicalName))
            {
                return null;
            }

            return _descriptorIcons[logicalName];
        }

        public Dictionary<string, byte[]> GetChunksForGuid(Guid targetGuid)
        {
            // Matches any chunk whose key contains the GUID in its default lowercase hyphenated
            // form anywhere in the key; the returned keys are the prefix-stripped chunk names.
            return _chunks
                .Where(it => it.Key.Contains(targetGuid.ToString()))
                .ToDictionary(it => it.Key, kvp => kvp.Value);
        }

        public byte[] GetMediaForExtensionMedia(string mediaPath)
        {
            // A null path yields null here instead of reaching the dictionary lookup, which would
            // throw on a null key.
            if(mediaPath == null || !_extensionMedia.ContainsKey(mediaPath))
            {
                return null;
            }

            return _extensionMedia[mediaPath];
        }

        public byte[] GetPreviewForExtensionMedia(string previewPath)
        {
            if (previewPath == null || !_extensionPreviews.ContainsKey(previewPath))
            {
                return null;
            }

            return _extensionPreviews[previewPath];
        }
    }
}
