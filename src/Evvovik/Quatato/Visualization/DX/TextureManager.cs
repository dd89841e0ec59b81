using System;
using System.Collections.Generic;
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization.DX
{
    /// <summary>
    /// The volume scans whose data the views share, one per volume, so that a volume is loaded once however
    /// many views show it. A volume is known by the string form of its id.
    /// </summary>
    /// <remarks>
    /// The Direct3D renderer is not part of this build, so no device textures are made from the scans; the
    /// manager only keeps them.
    /// </remarks>
    public sealed class TextureManager
    {
        private static readonly TextureManager s_Instance = new TextureManager();
        private readonly Dictionary<string, VolumeScan> m_Volumes = new Dictionary<string, VolumeScan>();

        private TextureManager()
        {
        }

        public static TextureManager GetInstance()
        {
            return s_Instance;
        }

        public bool ContainsVolume(Guid volumeId)
        {
            lock (m_Volumes)
            {
                return m_Volumes.ContainsKey(volumeId.ToString());
            }
        }

        /// <summary>The scan of the volume, or null when none was added.</summary>
        public VolumeScan GetVolumeScan(Guid volumeId)
        {
            lock (m_Volumes)
            {
                VolumeScan scan;
                return m_Volumes.TryGetValue(volumeId.ToString(), out scan) ? scan : null;
            }
        }

        /// <summary>Adds the scan under the given id; a scan already kept for it is replaced.</summary>
        public void AddVolumeScan(string volumeId, VolumeScan volumeScan)
        {
            lock (m_Volumes)
            {
                m_Volumes[volumeId] = volumeScan;
            }
        }

        /// <summary>Forgets the volume; when disposing, its scan is disposed too, which releases its data.</summary>
        public void RemoveVolume(Guid volumeId, bool disposing)
        {
            VolumeScan scan;
            lock (m_Volumes)
            {
                var key = volumeId.ToString();
                if (!m_Volumes.TryGetValue(key, out scan))
                {
                    return;
                }

                m_Volumes.Remove(key);
            }

            if (disposing)
            {
                scan.Dispose();
            }
        }
    }
}
