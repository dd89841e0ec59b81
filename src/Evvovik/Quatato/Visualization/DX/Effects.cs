using System;

namespace Evvovik.Quatato.Visualization.DX
{
    // The shader effects of the Direct3D renderer and their techniques. Direct3D is not part of this build:
    // no effect file is loaded, the techniques are opaque native records, the getters give null and the
    // device events do nothing.

    /// <summary>A shader effect loaded from an .fx file for a device.</summary>
    public unsafe class Effect : IDisposable
    {
        public Effect(IDirect3DDevice9* device, string fxFile)
        {
            FxFile = fxFile;
        }

        /// <summary>The .fx file the effect was made from.</summary>
        public string FxFile { get; }

        /// <summary>The technique the next draw call uses.</summary>
        public TechniqueBase* CurrentTechnique { get; set; }

        public XrayMouseTechnique* GetXrayMouseTechnique()
        {
            return null;
        }

        public BrightnessContrastTechnique* GetBrightnessContrast()
        {
            return null;
        }

        /// <summary>The depth map technique.</summary>
        public DepthMapTechnique* dop()
        {
            return null;
        }

        public PreIntegrationTechnique* GetTechniqueVolumetric()
        {
            return null;
        }

        public PreIntegrationWithDepthMapTechnique* GetTechniqueVolumetricSurfaceClipped()
        {
            return null;
        }

        public void OnLostDevice()
        {
        }

        public void OnResetDevice()
        {
        }

        public void Dispose()
        {
        }
    }

    public static class TechniqueHelper
    {
        /// <summary>Whether the technique was found in its effect (not null).</summary>
        public static unsafe bool IsValid(TechniqueBase* technique)
        {
            return technique != null;
        }
    }

    /// <summary>A technique of an effect (native, opaque).</summary>
    public struct TechniqueBase
    {
    }

    /// <summary>The x-ray look of meshes under the mouse (native, opaque).</summary>
    public struct XrayMouseTechnique
    {
    }

    public struct BrightnessContrastTechnique
    {
    }

    public struct DepthMapTechnique
    {
    }

    public struct VolumeRenderingTechniqueBase
    {
    }

    public struct PreIntegrationTechnique
    {
    }

    public struct PreIntegrationWithDepthMapTechnique
    {
    }

    public struct VolumeRayCastingTechnique
    {
    }

    public struct VolumeRayCastingBrickingTechnique
    {
    }

    /// <summary>The box the volume renderer clips against (native, opaque).</summary>
    public struct ClipBox
    {
    }
}
