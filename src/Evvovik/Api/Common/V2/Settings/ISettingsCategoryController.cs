namespace Evvovik.Api.Common.V2.Settings
{
    /// <summary>
    /// Controls visibility of a registered settings category.
    /// </summary>
    public interface ISettingsCategoryController
    {
        bool IsVisible { get; }

        void Hide();

        void Show();
    }
}
