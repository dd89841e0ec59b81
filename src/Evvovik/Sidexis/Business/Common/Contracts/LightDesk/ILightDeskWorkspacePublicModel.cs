/*
 * Declares the light desk workspace contract: a media workspace prototype that also accepts an
 * external dependency and two logical type names.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Business.Common.Contracts.LightDesk
{
    // LightDeskWorkspacePublicModel aggregates the public interface of the lightdesk workspace instance.
    public interface ILightDeskWorkspacePublicModel : IMediaWorkspacePrototype
    {
        /// <summary>
        /// Supplies the prototype dependency whose CanAdd checks and Create method serve this
        /// workspace.
        /// </summary>
        void SetPrototypeExternalDependency(Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace.IMediaWorkspacePrototypeExternalDependency externalDependency);
        void SetTypeNames(string logicalTypeName, string logicalWorkspaceCategory);
    }
}
