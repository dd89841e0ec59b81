/*
 * Three loading modes: by category, by logical name, or not loadable at all.
 */
namespace VelnoLin.Business.MediaManagement;

internal enum MediaLoadableInfo
{
    ByCategory,
    ByLogicalName,
    NotLoadable
}
