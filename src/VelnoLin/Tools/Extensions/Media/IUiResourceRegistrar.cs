/*
 * Registers UiDescriptionSet objects by string key, so callers can test for or fetch a set of a
 * given type.
 */
namespace VelnoLin.Tools.Extensions.Media
{
    public interface IUiResourceRegistrar
    {
        void Register<T>(string key, T resourceKey) where T : UiDescriptionSet;

        bool IsUiDescriptionSetRegisteredForKey<T>(string key) where T : UiDescriptionSet;

        T GetUiDescriptionSet<T>(string key) where T : UiDescriptionSet;
    }
}
